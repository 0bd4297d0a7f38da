/*
 * Downloads a design draft from a URL into the local draft folder and opens it with the program
 * associated with the file type. Only URLs whose scheme, host and port match the BradeNexSV or
 * BradeNexUI service are accepted. Files are cached by a tenant-prefixed name, so a later request
 * that yields the same name reuses the local copy without downloading again.
 */
using BradeNex.Framework.Annotation;
using BradeNex.Framework.Http;
using BradeNex.Framework.Util;
using System;

namespace PrintWorker.Controller
{
    [RestController("/WebDraft")]
    public class WebDraft : HttpServletBase
    {
        [RequestMapping("/OpenDraftFile")]
        public void OpenDraftFile()
        {
            int tenantId = ParaInt("tenantId", 0);
            string extName = Para("extName", "");
            string urlDraftFile = Para("urlDraftFile", "");
            string DraftPath = BrireNor.Config.ProjectConfig.DRAFT_FILE_PATH;
            // The tenant prefix keeps drafts of different tenants apart; if GetUrlName yields
            // a.dld, tenant 7 gives 7_a.dld.
            string FileName = tenantId.ToString() + "_" + UtilFile.GetUrlName(urlDraftFile);
            string FilePath = UtilFile.Combine(DraftPath, FileName);
            try
            {
                //只下载、打开打印云服务（BradeNexSV、BradeNexUI）上的设计稿
                string origin = new Uri(urlDraftFile).GetLeftPart(UriPartial.Authority);
                if (!UtilString.Equals(origin, new Uri(BrireNor.Config.ProjectConfig.BradeNexSV).GetLeftPart(UriPartial.Authority))
                    && !UtilString.Equals(origin, new Uri(BrireNor.Config.ProjectConfig.BradeNexUI).GetLeftPart(UriPartial.Authority)))
                {
                    Err("设计稿地址不在打印云服务上：" + urlDraftFile);
                    return;
                }

                if (!System.IO.File.Exists(FilePath))
                {
                    if (!UtilUrl.DownloadFile(urlDraftFile, FilePath))
                    {
                        Err("未知原因导致文件下载失败，请检查。");
                        return;
                    }
                }

                if(UtilString.Equals(extName, "xxx"))
                {
                }
                else
                {
                    //打开下载的设计稿
                    System.Diagnostics.Process.Start(FilePath);
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                Err(ex);
            }
        }
    }
}
