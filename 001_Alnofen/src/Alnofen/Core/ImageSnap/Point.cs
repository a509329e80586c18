namespace Alnofen.Core.ImageSnap
{
    /// <summary>
    /// A width and height (or a position) of text on an image
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// Both fields are 0 in a default Point.
        /// </summary>
        public float x;

        public float y;
    }
}
