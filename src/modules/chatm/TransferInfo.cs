using System;

namespace Solredex.CC.ChatModel
{
    /// <summary>
    /// 传送文件状态分包model
    /// </summary>
    [Serializable]
    public class TransferInfo
    {
        /// <summary>
        /// 图片ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 分包序号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Unlike the ImageCacheModel field of this name, this one is serialized, so every packet
        /// carries it.
        /// </summary>
        public long FileSumLengh { get; set; }

        /// <summary>
        /// 分包内容
        /// </summary>
        public byte[] Source { get; set; }

        public DateTime SendDateTime { get; set; }

        public int SendCount { get; set; }
    }
}
