/*
 * Abstract renderer base that adds nothing to MessageRenderer.
 */
namespace TorsaNor.FrameWork.WinUI
{
    public abstract  class TemplateMessageRenderer : MessageRenderer
    {
    }
}
