/*
 * Keeps OBProgram items in the EnumTempl base store; the constructor empties it through
 * Initialize, which calls Clear.
 */
using MELTAZA.Galmevia.RalleRex;

namespace MELTAZA.Galmevia.phsCommon
{
	public class Programs : EnumTempl
	{
		#region Konstruktor / Destruktor / ueberschriebene Methoden
		public Programs():base()
		{
			Initialize();
		}
		#endregion

		#region Zugriff/Methoden
		public int Add(OBProgram oProgr)
		{
			// Returns whatever m_aData.Add gives back for the new item.
			return m_aData.Add(oProgr);
		}
		public void Initialize()
		{
			this.Clear();
		}
		#endregion




	}
}
