/*
 * Wraps an untyped ArrayList of requirements that starts empty; the setter can swap in another
 * list or null.
 */
using System.Collections;

namespace MELTAZA.ELNOREN.Applications
{
    public class RequirementCollection
	{
		private ArrayList requirements;

		public RequirementCollection()
		{
			requirements = new ArrayList();
		}

		public ArrayList Requirements
		{
			get{ return requirements;}
			set{requirements = value;}
		}
	}
}
