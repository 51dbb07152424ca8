/*
 * Tests ImageTransferManager.ConveyImage over loopback UDP. A cached picture must arrive as
 * compressed TransferInfo packets whose Source parts, sorted by Index and joined, decompress back
 * into the same picture. An ID that is not cached must send nothing.
 */
using Solredex.CC.ChatHelper;
using Solredex.CC.ChatModel;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Xunit;

namespace Solredex.CC.Tests
{
    public class ImageTransferManagerTests
    {
        private static T Decompress<T>(byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                return (T)new BinaryFormatter().Deserialize(zip);
            }
        }

        [Fact]
        public void ConveyImageSendsThePictureInPacketsThatJoinBackIntoIt()
        {
            byte[] source = new byte[4000];
            new Random(7).NextBytes(source);
            ImageCacheModel picture = new ImageCacheModel() { ID = Guid.NewGuid().ToString(), Extension = ".jpg", Source = source };
            // nearly fill the last packet, so that bytes added to the picture on sending would be cut off
            while (P2PHelper.GetBinaryFormatDataCompress(picture).Length % 760 < 740)
            {
                // The test takes 760 as the packet size. Bytes are dropped until the compressed
                // length leaves a remainder of at least 740, so the last packet is 740 to 759
                // bytes long. For example, a length of 3025 gives 3025 % 760 = 745 and stops the
                // loop.
                picture.Source = picture.Source.Skip(1).ToArray();
            }
            ImageTransferManager.ImageCache.Add(picture);

            // Binding to port 0 lets the system choose a free port, and LocalEndPoint then gives
            // the address to send to.
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The timeout makes a missing packet fail with a SocketException instead of
                // hanging.
                listener.Client.ReceiveTimeout = 5000;
                ImageTransferManager.ConveyImage(picture.ID, (IPEndPoint)listener.Client.LocalEndPoint);

                IPEndPoint from = null;
                // Reads exactly FileSumLengh datagrams, so ConveyImage must set that count on the
                // cached picture. Packets may arrive in any order, hence the sort by Index.
                var packets = Enumerable.Range(0, (int)picture.FileSumLengh)
                    .Select(i => Decompress<TransferInfo>(listener.Receive(ref from)))
                    .OrderBy(p => p.Index).ToList();
                ImageCacheModel received = Decompress<ImageCacheModel>(packets.SelectMany(p => p.Source).ToArray());

                // More than one packet proves the picture was really split.
                Assert.True(packets.Count > 1);
                Assert.Equal(picture.ID, received.ID);
                Assert.Equal(picture.Source, received.Source);
            }
        }

        [Fact]
        public void ConveyImageOfAnUncachedTagSendsNothing()
        {
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                ImageTransferManager.ConveyImage("not-cached", (IPEndPoint)listener.Client.LocalEndPoint);
                // Allows time for any datagram to arrive before checking that no bytes are queued.
                Thread.Sleep(500);

                Assert.Equal(0, listener.Available);
            }
        }
    }
}
