/*
 * Sends cached chat pictures to a peer over UDP in 760-byte chunks, using two background threads.
 * ConveyImage stamps a cached entry with its chunk count and destination, then starts the threads
 * if they are not running. The send thread polls ImageCache every 100 ms, sends and logs every
 * chunk of each stamped entry, then clears the destination. The second thread restamps logged
 * chunks that have aged. The cache, the chunk log and the threads all live in static fields shared
 * by every caller and by both threads.
 */
using Solredex.CC.ChatModel;
using Solredex.CC.DigitalHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Solredex.CC.ChatHelper
{
    public class ImageTransferManager
    {

        /// <summary>
        /// 待传送图片队列
        /// </summary>
        public static List<ImageCacheModel> ImageCache
        {
            get
            {
                return m_ImageCache;

            }
            set
            {
                m_ImageCache = value;

            }
        }

        /// <summary>
        /// 传送文件状态分包model队列
        /// </summary>
        private static List<TransferInfo> TransferInfoList
        {
            get
            {
                return m_transferInfoList;

            }
            set
            {
                m_transferInfoList = value;

            }
        }


        /// <summary>
        /// Shared with ChatWindowHelper: UI code adds entries and the send thread reads them.
        /// Nothing here removes an entry.
        /// </summary>
        private static List<ImageCacheModel> m_ImageCache = new List<ImageCacheModel>();
        /// <summary>
        /// Chunk size, in bytes, of serialized picture data per UDP packet, before each chunk is
        /// wrapped and serialized again.
        /// </summary>
        private static int m_PacketSize = 760;
        public static Thread m_SendThread = null;//发送文件缓冲池线程
        public static Thread m_AgainThread = null;//重新发送文件缓冲池线程
        private static List<TransferInfo> m_transferInfoList = new List<TransferInfo>();
        private static UdpClient m_UdpClient = new UdpClient();


        /// <summary>
        /// Unknown tags are ignored. The chunk count is the ceiling of the serialized size over
        /// 760: a 1600-byte payload gives 1600/760 = 2 with remainder 80, so 3 chunks. Setting
        /// RemotePoint is what queues the entry for the send thread.
        /// </summary>
        public static void ConveyImage(String tag, IPEndPoint ipEndPoint)
        {
            ImageCacheModel curImage = ImageCache.FirstOrDefault(m => m.ID == tag);
            if (curImage != null)
            {
                byte[] b = P2PHelper.GetBinaryFormatDataCompress(curImage);
                long length = b.Length / m_PacketSize;
                if (b.Length % m_PacketSize != 0)
                {
                    length++;
                }
                curImage.FileSumLengh = length;
                curImage.RemotePoint = ipEndPoint;
                Start();
            }
        }

        //启动线程
        public static void Start()
        {
            // Only the send thread's field is checked, so both threads start together once, and
            // later calls do nothing until Stop clears the field.
            if (m_SendThread == null)
            {
                m_SendThread = new Thread(StartSendThread);
                m_SendThread.IsBackground = true;
                m_SendThread.Name = "SendFile_" + Math.Round((double)DateTime.Now.Ticks).ToString();
                m_SendThread.Start();

                m_AgainThread = new Thread(AgainSendThread);
                m_AgainThread.IsBackground = true;
                m_AgainThread.Name = "m_AgainSend_" + Math.Round((double)DateTime.Now.Ticks).ToString();
                m_AgainThread.Start();
            }
        }
        //结束发送文件缓冲池线程
        public static void Stop()
        {
            if (m_SendThread != null)
            {
                m_SendThread.Abort();
                m_SendThread = null;
                m_AgainThread.Abort();
                m_AgainThread = null;
            }
        }

        /// <summary>
        /// 发送函数：把待发送图片分包，逐包以 UDP 发给接收方
        /// </summary>
        private static void StartSendThread()
        {
            while (true)
            {
                try
                {
                    // ToList takes a snapshot, so clearing RemotePoint inside the loop does not
                    // disturb the enumeration.
                    foreach (var item in ImageCache.Where(m => m.RemotePoint != null).ToList())
                    {
                        byte[] b = P2PHelper.GetBinaryFormatDataCompress(item);
                        for (int i = 0; i < item.FileSumLengh; i++)
                        {
                            TransferInfo info = new TransferInfo()
                            {
                                ID = item.ID,
                                Index = i,
                                FileSumLengh = item.FileSumLengh,
                                Source = b.Skip(i * m_PacketSize).Take(m_PacketSize).ToArray(),
                                SendDateTime = DateTime.Now,
                                SendCount = 1
                            };
                            byte[] packet = P2PHelper.GetBinaryFormatDataCompress(info);
                            m_UdpClient.Send(packet, packet.Length, item.RemotePoint);
                            TransferInfoList.Add(info);
                        }
                        // Clearing the destination drops the entry from the next poll; ConveyImage
                        // must set it again before the entry is sent again.
                        item.RemotePoint = null;
                    }
                }
                catch (Exception)
                {

                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 定时重新发送函数
        /// </summary>
        private static void AgainSendThread()
        {
            while (true)
            {
                try
                {
                    // Entries whose elapsed time shows more than 5 in its seconds component get a
                    // new timestamp and a higher SendCount. An exception during the pass, such as
                    // the send thread adding to the list mid-enumeration, is swallowed, and the
                    // pass runs again after 2 s.
                    foreach (var item in TransferInfoList)
                    {
                        var diff = DateTime.Now - item.SendDateTime;
                        if (diff.Seconds > 5)
                        {
                            item.SendDateTime = DateTime.Now;
                            item.SendCount += 1;
                        }
                    }
                }
                catch (Exception)
                {

                }
                Thread.Sleep(2000);
            }
        }

    }
}
