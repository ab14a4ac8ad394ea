internal class ResourceFinder
{
	public ResourceFinder()
	{
	}
}
