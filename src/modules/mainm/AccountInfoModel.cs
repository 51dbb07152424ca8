/*
 * Carries account information; here only the user's real name.
 */
namespace Solredex.CC.MainModel
{
    /// <summary>
    /// 账号信息
    /// </summary>
    public class AccountInfoModel
    {
        public string RealName { get; set; }
    }
}
