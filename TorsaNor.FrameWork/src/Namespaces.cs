// Namespaces named by the usings of the WinUI files; nothing of them is used yet.
namespace TorsaNor.FrameWork.Util
{
}

namespace TorsaNor.FrameWork.WinHelper
{
}
