using System;
using System.Runtime.Serialization;

namespace MELTAZA.ELNOREN.Editors
{
	/// <summary>
	/// Reads EMG user data written under the old BMO names: a type named ...BMO... is looked up
	/// under ...SIGNALS...; any other (or not found) is left to the formatter's own lookup.
	/// </summary>
	internal class BMoBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName.IndexOf("BMO", StringComparison.Ordinal) < 0 && assemblyName.IndexOf("BMO", StringComparison.Ordinal) < 0) return null;
			return Type.GetType(typeName.Replace("BMO", "SIGNALS") + ", " + assemblyName.Replace("BMO", "SIGNALS"), false);
		}
	}
}
