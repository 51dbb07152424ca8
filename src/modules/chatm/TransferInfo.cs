using System;

namespace Solredex.CC.ChatModel
{
    /// <summary>
    /// 传送文件状态分包model
    /// </summary>
    public class TransferInfo
    {
        public DateTime SendDateTime { get; set; }

        public int SendCount { get; set; }
    }
}
