using System;
using System.Runtime.Serialization;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Reads EMG user data written under the old BMO names: a type named ...BMO... is looked up
	/// under ...SIGNALS...; any other is taken only if it is simple data or a program type.
	/// </summary>
	internal class BMoBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName.IndexOf("BMO", StringComparison.Ordinal) < 0 && assemblyName.IndexOf("BMO", StringComparison.Ordinal) < 0)
				return new MELTAZA.Galmevia.ARCHIVE.MyoDlg.InfoBinder().BindToType(assemblyName, typeName);
			return Type.GetType(typeName.Replace("BMO", "SIGNALS") + ", " + assemblyName.Replace("BMO", "SIGNALS"), false);
		}
	}
}
