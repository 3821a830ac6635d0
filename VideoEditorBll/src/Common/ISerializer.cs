/*
 * Turns an object into a string in one serializer's format.
 */
namespace VideoEditor.Bll.Common
{
    public interface ISerializer
    {
        string Serialize(object obj);
    }
}
