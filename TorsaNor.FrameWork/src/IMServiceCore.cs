/*
 * Resolves the registered main form, stores it on IMApp and initializes it with the given IM
 * instance.
 */
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;

namespace TorsaNor.FrameWork
{
    static class IMServiceCore
    {
        public static void Initialization(IM im)
        {
            IMApp._form = SystemCommand.GetService<IMainForm>();
            IMApp._form.Initialization(im);
        }
    }
}
