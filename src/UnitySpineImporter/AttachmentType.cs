/*
 * Attachment kinds for the Spine importer, from SINGLE_SPRITE 0 to ANOTHER 3.
 */
namespace UnitySpineImporter
{
    public enum AttachmentType
    {
        SINGLE_SPRITE = 0,
        SKINED_SPRITE = 1,
        BOUNDINGBOX = 2,
        ANOTHER = 3,
    }
}
