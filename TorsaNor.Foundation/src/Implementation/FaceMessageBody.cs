/*
 * Face message body that holds the element index given at construction. ToString always returns
 * the fixed face placeholder.
 */
namespace TorsaNor.Foundation.Implementation
{
    public class FaceMessageBody : IFaceMessageBody
    {
        public int ElemIndex { get; set; }

        public FaceMessageBody(int faceElemIndex)
        {
            ElemIndex = faceElemIndex;
        }

        /// <inheritdoc />
        public override string ToString() => "[表情]";
    }
}
