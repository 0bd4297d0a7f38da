/*
 * Checks the stored register code against this machine. ExpiryDate reads register_code from the
 * ini on every access and splits it at the first colon. It accepts the code only if the part after
 * the colon equals an MD5 of a fixed salt, DEVICE_DIGEST and the date text. IS_VALID and EXP_DAYS
 * both go through ExpiryDate, so each read sees whatever code is currently saved.
 */
using System;
using System.Globalization;
using BradeNex.Framework.Util;
using BrireNor.Config;

namespace Dalreza.Config
{
    /// <summary>
    /// 软件授权。注册码由 FormRegister 保存在 config\config.ini 的 register_code 中，
    /// 格式为 "到期日期(yyyy-MM-dd):校验码"，校验码与 UtilBradenexLabel.CheckOrigin 的加盐摘要方式相同，
    /// 针对本机的 DEVICE_DIGEST 与到期日期计算。
    /// </summary>
    public static class License
    {
        /// <summary>
        /// 上次授权有效的时间
        /// </summary>
        public static DateTime dtLastValid;

        /// <summary>
        /// Filled on the first read of DEVICE_DIGEST, so the digest stays fixed for the life of the
        /// process.
        /// </summary>
        private static string _deviceDigest;
        /// <summary>
        /// 本机标识的 MD5
        /// </summary>
        public static string DEVICE_DIGEST
        {
            get
            {
                if (_deviceDigest == null)
                {
                    // Machine name, OS platform and processor count joined by '|'; changing any of
                    // them gives another digest, so a code made for the old one no longer matches.
                    _deviceDigest = UtilSecurity.MD5(Environment.MachineName + "|" + Environment.OSVersion.Platform + "|" + Environment.ProcessorCount);
                }
                return _deviceDigest;
            }
        }

        /// <summary>
        /// 注册码的到期日期；注册码不存在或与本机不符时为 null
        /// </summary>
        private static DateTime? ExpiryDate
        {
            get
            {
                string code = ProjectConfig.GetIniValue("register_code", "");
                int colon = code.IndexOf(':');
                if (colon < 0) return null;
                string date = code.Substring(0, colon);
                // The date must be exactly yyyy-MM-dd in the invariant culture; any other text
                // gives null, as does a code without a colon.
                if (!DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime expiry)) return null;
                // The hash covers the date text as written, not the parsed DateTime.
                string md5Check = UtilSecurity.MD5("LICENSE_SALT_PLACEHOLDER_" + DEVICE_DIGEST + date);
                return UtilString.Equals(md5Check, code.Substring(colon + 1).Trim()) ? expiry : (DateTime?)null;
            }
        }

        public static bool IS_VALID
        {
            get { return ExpiryDate != null; }
        }

        /// <summary>
        /// 剩余天数；未注册时为 0
        /// </summary>
        public static int EXP_DAYS
        {
            get
            {
                DateTime? expiry = ExpiryDate;
                // Whole days from today to expiry: an expiry ten days ahead gives 10, and a past
                // date gives a negative number.
                return expiry == null ? 0 : (expiry.Value - DateTime.Today).Days;
            }
        }
    }
}
