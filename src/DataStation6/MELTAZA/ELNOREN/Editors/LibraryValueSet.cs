using System;
using System.Collections;

namespace MELTAZA.ELNOREN.Editors
{
	internal class LibraryValueSet
	{
		// Holds the mapping of assembly names to assembly objects
		private Hashtable typeAssemblies;

		// Function to serialise to soap format
		protected string SerialiseObject(object obj)
		{
			System.IO.MemoryStream Stream = new System.IO.MemoryStream();
			System.Runtime.Serialization.Formatters.Soap.SoapFormatter soapFormatter = 
				new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
			// Simple assembly names leave the version out of the stream, so data can be read back
			// after the assemblies change version.
			soapFormatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			soapFormatter.Serialize(Stream, obj);

			Stream.Position = 0;

			System.IO.StreamReader reader = new System.IO.StreamReader(Stream);

			return reader.ReadToEnd();
		}

		// Function to serialise from soap format
		protected object DeserialiseSoap(string soap)
		{
			System.IO.MemoryStream Stream = new System.IO.MemoryStream();
			System.IO.StreamWriter Writer = new System.IO.StreamWriter(Stream);
			System.Runtime.Serialization.Formatters.Soap.SoapFormatter soapFormatter = 
				new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();

			// AutoFlush pushes the text into the stream before it is rewound; without it the
			// formatter would read an empty stream.
			Writer.AutoFlush = true;
			Writer.Write(soap);

			Stream.Position = 0;

            ResolveEventHandler handler = new ResolveEventHandler(CurrentDomain_AssemblyResolve);

			// Register the resolve event handler
			AppDomain.CurrentDomain.AssemblyResolve += handler;
            
			object obj = null;
			try
			{
				obj = soapFormatter.Deserialize(Stream);
			}
			catch (Exception) {return null;}
			finally
			{
				// Unregister the resolve event handler
				AppDomain.CurrentDomain.AssemblyResolve -= handler;
			}

			return obj;
		}

		// Handles the assembly resolve event thrown by the serialisation framework
		protected System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{			
			Console.WriteLine("Unresolved name: " + args.Name);

			// Fetch the assemblies
			return (System.Reflection.Assembly)this.typeAssemblies[args.Name];
		}
	}
}
