using System.Data.Objects.DataClasses;

// The entity classes of the server model (ServerModel.csdl) are found by their attributes.
[assembly: EdmSchemaAttribute()]
