/*
 * Wraps one attachment for display, using its label as the header and its filename as the
 * description. ID, GUID, information item, type icon and preview image come from the wrapped
 * attachment. The attachment can only be set through the constructor or by subclasses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Data
{
	public class AttachmentViewableItem: ViewableItem
	{
		#region Constructors
		public AttachmentViewableItem() : base()
		{
		}

		public AttachmentViewableItem(IAttachment attachment)
		{
			this.Attachment = attachment;
		}
		#endregion

		#region Public properties

		// required for binding
		public override string Header
		{
			// Header, Description, ItemID and ItemGUID read Attachment without a null guard, while
			// the icon, preview and information-item properties return null when it is missing.
			get { return this.Attachment.Label; }
		}

		public override string Description
		{
			get { return this.Attachment.Filename; }
		}

		public override string ItemID
		{
			get { return this.Attachment.ID; }
		}

		public override Guid ItemGUID
		{
			get { return this.Attachment.Guid; }
		}

		public override IList<Image> Icons
		{
			// This returns null, not an empty list as the other item types do, so callers reading
			// Icons must handle null.
			get { return null; }
		}

		public override IInformationItem InformationItem
		{
			get { return Attachment == null ? null : Attachment.InformationItem; }
		}

		public override ImageSource TypeIcon
		{
			get
			{
				if (this.Attachment != null)
				{
					return this.Attachment.TypeIcon;
				}
				return null;
			}
		}

		public ImageSource PreviewImage
		{
			get { return Attachment == null ? null : Attachment.PreviewImage; }
		}

		public IAttachment Attachment { get; protected set; }
		#endregion

		#region Private Methods

		private void Attachment_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}
		#endregion
	}
}
