/*
 * Read-only contract exposing an editor's identifier and version, both as strings.
 */
namespace MELTAZA.ELNOREN.Applications
{
	public interface IEditorDefinitionMinimal
	{

		string EditorID{get;}
		string EditorVersion{get;}
	}
}
