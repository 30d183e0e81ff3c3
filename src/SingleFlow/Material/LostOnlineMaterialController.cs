/*
 * Downloads a list of materials one after another through the elements service and reports each
 * one's progress to two optional callbacks. The first takes the ID, a done flag, the total size
 * and the percentage. The second takes a DownloadEventHandleModel for the UI. Each material's
 * progress, size and flags live in locals that the progress lambda writes and the finally block
 * reads, so the last report reflects the final state even when the download throws. The material's
 * type is mapped to a ResourceTypes value once, before the download, and attached to every UI
 * update.
 */
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager;
using SelneTro.ElementsManager.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ResourceUpdateModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Material
{
    internal class LostOnlineMaterialController : IDisposable
    {
        private ILog _logger;
        private IElementsService _elementsService;
        private Common.WebService.IWebService _webService;

        public LostOnlineMaterialController()
        {
            _logger = Application.Current.GetService<ILog>();
            _elementsService = Application.Current.GetService<IElementsService>();
            _webService = new Common.WebService.HttpWebService(_logger);
        }

        /// <summary>
        /// Forwards to DoDownload. The returned task completes after every material in the list has
        /// been tried.
        /// </summary>
        public async Task Download(List<MaterialModel> lostOnlineMaterials, Action<string, bool, int, int> downloadEventHandle, Action<DownloadEventHandleModel> materialUiProgressUpdate, CancellationToken token=default)
        {
            await DoDownload(lostOnlineMaterials, downloadEventHandle, materialUiProgressUpdate, token);
        }

        private async Task DoDownload(List<MaterialModel> lostOnlineMaterials, Action<string, bool, int, int> downloadEventHandle, Action<DownloadEventHandleModel> materialUiProgressUpdate, CancellationToken token = default)
        {
            // Materials are awaited one at a time, so a slow item delays the next but never runs
            // beside it. An empty list returns at once with no callbacks.
            foreach (var material in lostOnlineMaterials)
            {
                var progress = 0;
                var totalSize = 0;
                var isDownload = false;
                var downloadComplete = false;
                // Computed before the try so the finally block can still attach it when the
                // download throws.
                ResourceTypes resourceType = ConvertCategoryToResourceType(material);
                try
                {
                    downloadComplete = await _elementsService.DownLoadAsync(_webService, material
                      , (total, percentage) =>
                      {
                          totalSize = total;
                          progress = percentage;
                          // Done is inferred from the reported percentage: 100 counts as
                          // downloaded, anything lower as still running.
                          isDownload = progress == 100;
                          downloadEventHandle?.Invoke(material.ID, isDownload, totalSize, progress);
                          materialUiProgressUpdate?.Invoke(new DownloadEventHandleModel()
                          {
                              MaterialModel = material,
                              IsDownload = isDownload,
                              IsDownloading = true,
                              ProgressValue = progress,
                              ResourceType = resourceType
                          });
                      },
                      token);

                    // If a 100% report is followed by a false result, this resets the flag, so the
                    // closing UI update doesn't show a failed download as done.
                    if (downloadComplete == false)
                        isDownload = false;

                    material.IsDownload = downloadComplete;
                }
                catch (Exception ex)
                {
                    // Any exception from the download is logged by message only and swallowed. The
                    // loop then goes on with the next material, and material.IsDownload keeps its
                    // earlier value.
                    _logger.Log(LogType.ERROR, ex.Message);
                }
                finally
                {
                    // Final report with IsDownloading false. The flat callback gets the service's
                    // result, while the UI model gets isDownload. That flag stays true if the last
                    // progress report was 100 and the call didn't return false.
                    downloadEventHandle?.Invoke(material.ID, downloadComplete, totalSize, progress);
                    materialUiProgressUpdate?.Invoke(new DownloadEventHandleModel()
                    {
                        MaterialModel = material,
                        IsDownload = isDownload,
                        IsDownloading = false,
                        ProgressValue = progress,
                        ResourceType = resourceType
                    });
                }
            }
        }

        /// <summary>
        /// Maps the material's _Type to the matching ResourceTypes value. Any MaterialType without
        /// a case below yields ResourceTypes.None.
        /// </summary>
        private ResourceTypes ConvertCategoryToResourceType(MaterialModel material)
        {
            //素材类型，字段值不支持动态扩展
            var type = ResourceTypes.None;
            switch (material._Type)
            {
                case MaterialType.Expression: type = ResourceTypes.Expression; break;
                case MaterialType.element: type = ResourceTypes.Element; break;
                case MaterialType.video: type = ResourceTypes.Video; break;
                case MaterialType.transition: type = ResourceTypes.Transition; break;
                case MaterialType.document: type = ResourceTypes.Document; break;
                case MaterialType.filter: type = ResourceTypes.Filter; break;
                case MaterialType.StickerAnimation: type = ResourceTypes.StickerAnimation; break;
            }

            return type;
        }

        public void Dispose()
        {
        }
    }
}
