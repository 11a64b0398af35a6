using System.Runtime.InteropServices;

namespace spuninst {
    /// <summary>
    /// Values are bit flags passed unchanged to MoveFileEx, so they may be OR-ed together.
    /// </summary>
    enum MoveFileFlags : int {
       MOVEFILE_REPLACE_EXISTING = 0x00000001, 
       MOVEFILE_COPY_ALLOWED = 0x00000002, 
       MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004, 
       MOVEFILE_WRITE_THROUGH = 0x00000008
    }

    class NativeMethods {
       [DllImport("KERNEL32.DLL",SetLastError=true,CharSet=CharSet.Ansi)] 
          public static extern bool MoveFileEx(string src, string dst, 
          MoveFileFlags flag);

        /// <summary>
        /// Returns true if the file is gone now or queued for removal at reboot; false leaves the
        /// Win32 error readable by the caller.
        /// </summary>
        public static bool DeleteFile(string a_sSrc) {
            bool bVal = true;

            // We first try to delete it directly.  This should work in the normal manner.
            try {
                System.IO.File.Delete(a_sSrc);
            } 
            catch {
                // Failure here is not a failure based on our logic.  We may still succeed below.
                bVal = false;
            }

            // If the source file was not deleted directly above, we try to set it for
            // deletion at next reboot.
            try {
                // Skips scheduling when the direct delete worked or the path never existed, so a
                // missing file still reports success.
                if (System.IO.File.Exists(a_sSrc)) {
                    // A null destination with the delay flag registers the file for deletion when
                    // the system restarts; the result replaces any earlier failure.
                    bVal = NativeMethods.MoveFileEx(a_sSrc, null, MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
                }
            }
            catch (System.Exception) {}

            return bVal;
        }
    }
}
