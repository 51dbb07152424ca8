/*
 * Describes one picture waiting to be sent. Its ID, extension and bytes go through serialization,
 * while the packet count and the receiver's address are NonSerialized and stay on the sending
 * side.
 */
using System;
using System.Net;

namespace Solredex.CC.ChatModel
{
    /// <summary>
    /// 待传送图片
    /// </summary>
    [Serializable]
    public class ImageCacheModel
    {
        public string ID { get; set; }

        public string Extension { get; set; }

        public byte[] Source { get; set; }

        /// <summary>
        /// 分包数
        /// </summary>
        [field: NonSerialized]
        public long FileSumLengh { get; set; }

        /// <summary>
        /// 接收方地址
        /// </summary>
        [field: NonSerialized]
        public IPEndPoint RemotePoint { get; set; }
    }
}
