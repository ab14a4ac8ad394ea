/*
 * Read-write contract for an image record: IDs for the image and its owner, an owner name, the
 * picture both as a Bitmap and as an untyped byte value, a name, a status and the original file
 * name.
 */
using System.Drawing;

namespace MELTAZA.ELNOREN.Applications
{
	public interface IImages
	{
		int ImageID
		{ get;set;}

        string Owner
        {
		    get;
            set;
        } 

        int OwnerID
        {
		    get;
            set;
        } 

        Bitmap ImageBmp
        {
		    get;
            set;
        } 

        object ImageByte
        {
		    get;
		    set;
        } 
    
        string Name
        {
            get;
            set;
        }

        MELTAZA.ELNOREN.Applications.ImageStatus Status
        {
		    get;
		    set;
        }

        string OriginalFilename
        {
            get;
            set;
        }
    }
}
