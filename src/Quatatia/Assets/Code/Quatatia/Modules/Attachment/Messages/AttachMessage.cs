/*
 * Bus message carrying the controller an object was pinned to and the attached pooled instance;
 * AttachmentModule.Attach publishes it once the target controller is found.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Attachment.Messages
{
    public class AttachMessage : MessageBase
    {
	    public AttachMessage(object sender, AttachmentController attachmentController, GameObject attachedGameObject)
	    : base(sender)
	    {
		    AttachmentController = attachmentController;
			AttachedGameObject = attachedGameObject;
	    }

	    public AttachmentController AttachmentController { get; private set; }
	    public GameObject AttachedGameObject { get; private set; }
    }
}
