// Folder: We are in the LIBRARY for accessing Data & the central Exchange Class



using System.Windows.Forms;

using MELTAZA.ELNOREN.Data;		// we are the facade type stuff
using MELTAZA.Galmevia.FAPIComLayer;

namespace MELTAZA.ELNOREN.Editors

{
	/// <summary>
	/// Holder for the wizard and the FAPI communication object. Both start null and are only set
	/// through the properties below.
	/// </summary>
	internal class DataSwitch
	{
		#region Fields
		private	FAPI					_oPHScom;
		private TelroDex				_oWizard;
		
		#endregion Fields

		#region Construction
		public DataSwitch()
		{
			// nothing to do
		}
		#endregion Construction
				
		#region Public Methods

		public TelroDex Wizard {
			get {
				return _oWizard;
			}
			set {
				if (_oWizard != value) {
					_oWizard = value;
				}
			}
		}	
		public FAPI Communication {
			get {
				return _oPHScom;
			}
			set {
				if (_oPHScom != value) {
					_oPHScom = value;
				}
			}
		}	


		#endregion Public Methods	

	} // end of class
} // end of namespace
