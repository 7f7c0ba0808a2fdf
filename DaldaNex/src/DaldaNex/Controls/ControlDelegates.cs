/*
 * Callback shapes for image button clicks and image press events.
 */
namespace DaldaNex.Controls
{
    public delegate void ImageButtonControlClickEventHandler(object sender);
    public delegate void ImagePressedEventHanlder(object sender, object args);
}
