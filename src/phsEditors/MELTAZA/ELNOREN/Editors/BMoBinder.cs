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
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				Type element = type;
				while (element != null && element.HasElementType)
					element = element.GetElementType();
				if (element != null && (element.IsPrimitive || element == typeof(string) || element == typeof(decimal)
					|| element == typeof(DateTime) || element == typeof(System.Collections.Hashtable) || element == typeof(object)
					|| (element.Namespace != null && element.Namespace.StartsWith("MELTAZA."))))
					return type;
				throw new SerializationException(typeName);
			}
			return Type.GetType(typeName.Replace("BMO", "SIGNALS") + ", " + assemblyName.Replace("BMO", "SIGNALS"), false);
		}
	}
}
