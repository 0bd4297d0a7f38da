/*
 * Holds label helpers: GetChecksumEAN13 computes the EAN-13 check digit that EncodeEAN13.ParseCode
 * appends or verifies, and CheckOrigin compares a supplied MD5 string with hashes built from a
 * fixed prefix, a device digest and recent dates.
 */
using System;
using BradeNex.Framework.Util;

namespace Bradenex.DLabel
{
    public static class UtilBradenexLabel
    {
        

        #region EAN13条码生成检验位
        /// <summary>
        /// 获取EAN13条码校验位
        /// EAN13条码是根据前12位条码产生的校验码
        /// </summary>
        /// <param name="code">前12条码数据</param>
        /// <returns>检验位</returns>
        public static string GetChecksumEAN13(string code)
        {
            int icode = code.Length;
            int temp = 0;
            if (icode != 12) throw new Exception("EAN code length must be 12");
            int order;
            // Walks from the rightmost digit (i=1): odd positions from the right weigh 3, even
            // positions weigh 1.
            for (int i = 1; i <= icode; i++)
            {
                order = Convert.ToInt32(code.Substring(icode - i, 1));
                if (i % 2 == 0)
                {
                    temp += order;
                }
                else
                {
                    temp = temp + 3 * order;
                }
            }
            // The check digit lifts the weighted sum to a multiple of ten, and a sum already there
            // gives 10, returned as "0"; e.g. "000000000001" sums to 3 and yields "7".
            temp = 10 - (temp % 10);
            if (temp == 10) return "0";
            else return temp.ToString();
        }
        #endregion

        /// <summary>
        /// 验证MD5校验是否正确
        /// </summary>
        /// <param name="md5Origin"></param>
        /// <returns></returns>
        public static bool CheckOrigin(string md5Origin)
        {
            // Tries today and the 29 days before it (local date as yyyy-MM-dd) and returns true on
            // the first match, so a value built for a later date never matches.
            for (int i = 0; i < 30; i++)
            {
                var dt = DateTime.Today.AddDays(-i);
                string md5Check = UtilSecurity.MD5("LICENSE_SALT_PLACEHOLDER_" + Dalreza.Config.License.DEVICE_DIGEST + dt.ToString("yyyy-MM-dd"));
                //允许30天的偏差
                if (UtilString.Equals(md5Check, md5Origin))
                {
                    return true;
                }
            }

            return false;
        }

    }
}
