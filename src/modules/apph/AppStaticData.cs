/*
 * Holds the signed-in account in one static property that any code can read or replace.
 */
using Solredex.CC.MainModel;

namespace Solredex.CC.AppStaticHelper
{
    public static class AppStaticData
    {
        /// <summary>
        /// 当前登录账号，由宿主程序在登录后设置
        /// </summary>
        public static AccountInfoModel CurrentUserInfo { get; set; }
    }
}
