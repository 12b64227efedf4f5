using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GaugeStandIn
{
    /// <summary>
    /// Stand-in for the serial line to the gauge: a pseudo-terminal pair. The program's end is
    /// linked at a path that it opens as its serial port; the other end is read and written here.
    /// </summary>
    public sealed class PseudoTerminal : IDisposable
    {
        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        private struct PollFd
        {
            public int Fd;
            public short Events;
            public short Revents;
        }

        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern int ptsname_r(int fd, StringBuilder buffer, UIntPtr length);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] private static extern int poll(PollFd[] fds, uint count, int timeout);
        [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, UIntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, UIntPtr count);
        [DllImport("libc")] private static extern int symlink(string target, string link);

        private readonly int master;
        // Held open so that the master end keeps working while the program's end is closed.
        private readonly int slave;

        public string Link { get; }

        public PseudoTerminal(string link)
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            // ptsname_r, as ptsname shares one buffer among the threads that make pairs at once.
            var name = new StringBuilder(64);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0 || ptsname_r(master, name, (UIntPtr)name.Capacity) != 0)
            {
                throw new IOException("Cannot make a pseudo-terminal pair");
            }
            string slavePath = name.ToString();
            slave = open(slavePath, O_RDWR | O_NOCTTY);
            // Raw mode: no echo and no line editing, as on a serial line.
            var termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            Link = link;
            File.Delete(link);
            if (symlink(slavePath, link) != 0)
            {
                throw new IOException("Cannot link " + link);
            }
        }

        /// <summary>
        /// Reads what has arrived from the program's end, waiting up to timeoutMs for it; 0 when
        /// nothing came.
        /// </summary>
        public int Read(byte[] buffer, int timeoutMs)
        {
            var fds = new[] { new PollFd { Fd = master, Events = POLLIN } };
            if (poll(fds, 1, timeoutMs) <= 0)
            {
                return 0;
            }
            return Math.Max(0, (int)read(master, buffer, (UIntPtr)buffer.Length));
        }

        public void Write(byte[] data)
        {
            write(master, data, (UIntPtr)data.Length);
        }

        public void Dispose()
        {
            File.Delete(Link);
            close(slave);
            close(master);
        }
    }
}
