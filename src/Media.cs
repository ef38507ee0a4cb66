using System;
using System.Runtime.InteropServices;
using System.Text;

namespace riseandshine {
    /// <summary>
    /// Sends the MCI commands for the alias MediaFile, the one that mainForm plays.
    /// </summary>
    internal class Media {
        [DllImport("winmm.dll")]
        static extern long mciSendString(string strCommand, StringBuilder strReturn, int iReturnLength, IntPtr hwndCallback);

        internal mainForm InstanceRef;

        internal void open(string path) {
            mciSendString("open \"" + path + "\" type mpegvideo alias MediaFile", null, 0, IntPtr.Zero);
        }

        internal void close() {
            mciSendString("close MediaFile", null, 0, IntPtr.Zero);
        }

        internal void stop() {
            mciSendString("stop MediaFile", null, 0, IntPtr.Zero);
        }

        internal void pause() {
            mciSendString("pause MediaFile", null, 0, IntPtr.Zero);
        }

        // notify, so a song resumed after snooze still moves the queue on when it ends
        internal void resume() {
            mciSendString("resume MediaFile notify", null, 0, InstanceRef.Handle);
        }

        internal void seekToStart() {
            mciSendString("seek MediaFile to start", null, 0, IntPtr.Zero);
        }

        // volume on the slider's scale, 0 to 1000
        internal void setVolume(int volume) {
            mciSendString("setaudio MediaFile volume to " + volume, null, 0, IntPtr.Zero);
        }
    }
}
