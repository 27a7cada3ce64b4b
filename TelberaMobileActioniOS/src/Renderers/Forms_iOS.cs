/*
 * Caches OS version checks in nullable static fields: the first read of each property performs the
 * check, and later reads return the stored result.
 */
using System.Runtime.CompilerServices;
using Foundation;
using UIKit;

namespace Telbera.MobileAction.iOS.Renderers
{
    internal static class Forms_iOS
    {
        static bool? s_isiOs9OrNewer;

        internal static bool IsiOS9OrNewer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null means not yet checked; this 9.0 check uses UIDevice, while the 13.0 check
                // below uses NSProcessInfo.
                if (s_isiOs9OrNewer is null)
                    s_isiOs9OrNewer = UIDevice.CurrentDevice.CheckSystemVersion(9, 0);

                return s_isiOs9OrNewer.Value;
            }
        }
        static bool? s_isiOs13OrNewer;
        internal static bool IsiOS13OrNewer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (s_isiOs13OrNewer is null)
                {
                    s_isiOs13OrNewer = NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion(new NSOperatingSystemVersion(13, 0, 0));
                }

                return s_isiOs13OrNewer.Value;
            }
        }
    }
}
