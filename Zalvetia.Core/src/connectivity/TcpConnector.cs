using Cs.Common;
using System.Net.Sockets;
using Zalvetia.Core.constants;

namespace Zalvetia.Core.connectivity
{
    /// <summary>
    /// One TCP link to a device at ip:DeviceConstants.DevicePort. Connect returns at once; one
    /// background thread connects, raises onTcpState(true), then delivers each whole
    /// F1F2F3 … F4F5F6 frame through onTcpMessage in order. When the link is lost or never made,
    /// onTcpState(false) is raised once and the connector stays closed: Device.Start builds a new one.
    /// </summary>
    class TcpConnector
    {
        private static readonly byte[] Head = OrderConstants.DATA_GRAM_HEAD_ARR;
        private static readonly byte[] Tail = OrderConstants.DATA_GRAM_TAIL_ARR;
        // A two-byte length allows 65535 payload bytes, plus head, order, length, checksum and tail.
        private const int MaxFrame = 65535 + 16;

        private readonly string ip;
        private readonly string deviceNo;

        public event Action<bool>? onTcpState;
        public event Action<byte[]>? onTcpMessage;

        public Socket? socketContext { get; private set; }

        public TcpConnector(string ip, string deviceNo)
        {
            this.ip = ip;
            this.deviceNo = deviceNo;
        }

        public void Connect()
        {
            new Thread(Run) { IsBackground = true, Name = "tcp-" + deviceNo }.Start();
        }

        private void Run()
        {
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                socket.Connect(ip, DeviceConstants.DevicePort);
                socketContext = socket;
                onTcpState?.Invoke(true);
                var buffer = new List<byte>();
                var chunk = new byte[4096];
                int read;
                while ((read = socket.Receive(chunk)) > 0)
                {
                    buffer.AddRange(chunk.Take(read));
                    foreach (var frame in TakeFrames(buffer))
                    {
                        onTcpMessage?.Invoke(frame);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e);
            }
            socketContext = null;
            socket.Close();
            onTcpState?.Invoke(false);
        }

        /// <summary>
        /// Removes every whole frame from the front of buffer. Bytes before a head (such as echoed
        /// heartbeats) are dropped; a tail is looked for from head + 5, so each frame has at least
        /// 8 bytes; an unfinished frame stays for the next read unless it outgrows MaxFrame.
        /// </summary>
        internal static List<byte[]> TakeFrames(List<byte> buffer)
        {
            var frames = new List<byte[]>();
            while (true)
            {
                int head = IndexOf(buffer, Head, 0);
                if (head < 0)
                {
                    buffer.RemoveRange(0, Math.Max(0, buffer.Count - (Head.Length - 1)));
                    return frames;
                }
                buffer.RemoveRange(0, head);
                int tail = IndexOf(buffer, Tail, Head.Length + 2);
                if (tail < 0)
                {
                    if (buffer.Count <= MaxFrame)
                    {
                        return frames;
                    }
                    buffer.RemoveRange(0, Head.Length);
                    continue;
                }
                frames.Add(buffer.GetRange(0, tail + Tail.Length).ToArray());
                buffer.RemoveRange(0, tail + Tail.Length);
            }
        }

        private static int IndexOf(List<byte> buffer, byte[] mark, int from)
        {
            for (int i = from; i + mark.Length <= buffer.Count; i++)
            {
                if (buffer[i] == mark[0] && buffer[i + 1] == mark[1] && buffer[i + 2] == mark[2])
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
