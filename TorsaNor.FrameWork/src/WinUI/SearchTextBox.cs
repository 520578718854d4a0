namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// The client's search box: the Marmat.Forms search box under this namespace.
    /// </summary>
    public class SearchTextBox : Marmat.Forms.SearchTextBox
    {
    }
}
