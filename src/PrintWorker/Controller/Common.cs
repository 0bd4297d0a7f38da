/*
 * Exposes two HTTP endpoints: one returns the device digest from the license, and the other stores
 * upgrade settings sent by the server and decides whether the worker must exit.
 */
using Dalreza.Config;
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Http;
using BradeNex.Framework.Util;
using BrireNor.Config;
using System;
using System.Threading;

namespace PrintWorker.Controller
{
    [RestController("/Common")]
    public class Common : HttpServletBase
    {
        [RequestMapping("/Get_DEVICE_DIGEST")]
        public void Get_DEVICE_DIGEST()
        {
            try
            {
                Ok("device_digest", License.DEVICE_DIGEST);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }

        [RequestMapping("/SetUpgrade")]
        public void SetUpgrade()
        {
            // These parameters are read before the try block, and missing ones become empty
            // strings.
            string version = Para("version", "");
            string urlUpgradePath = Para("urlUpgradePath", "");
            string BradeNexSV = Para("BradeNexSV", "");
            string BradeNexUI = Para("BradeNexUI", "");
            string JsVer = Para("jsVer", "");
            string urlPreviewPW = Para("urlPreviewPW", "");

            try
            {
                // The settings are stored before the version check, so they are kept whether or
                // not an upgrade follows.
                ProjectConfig.URL_CLIENT_UPGRADE = urlUpgradePath;
                ProjectConfig.BradeNexSV = BradeNexSV;
                ProjectConfig.BradeNexUI = BradeNexUI;
                ProjectConfig.UI_JS_VER = JsVer;
                ProjectConfig.URL_PREVIEW_PW = urlPreviewPW;

                // Any mismatch, including an empty version parameter against a non-empty running
                // version, counts as an upgrade.
                if (UtilString.Equals(ProjectConfig.Version, version))
                {
                    Ok("upgrade", false);
                }
                else
                {
                    // The reply is written before the exit thread starts, and ApplicationExit then
                    // runs on its own thread with the argument true.
                    Ok("upgrade", true); 
                    new Thread(new ParameterizedThreadStart(ProjectConfig.ApplicationExit)).Start(true);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }
    }
}
