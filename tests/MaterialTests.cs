/*
 * Exercises the material panels for animation, audio, transition and media, along with the
 * lost-online downloader and the merge controller, without a WPF application. Panel builds each
 * controller without running its constructor and fills its private fields by type, so the panels
 * work against the services DataServiceController resolves. Panels report through a
 * MaterialEventEntity callback that the tests feed into a BlockingCollection and read with Next,
 * which fails after a minute rather than waiting forever. Download tests start an HTTP listener
 * from Store on the port of the materialStoreUrl setting, serving one file laid out as type,
 * category and file name, and stop it when the using block ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using SelneTro.Bridge;
using SelneTro.Bridge.FlowController.Common;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.Bridge.SingleFlow.Material;
using SelneTro.Bridge.SingleFlow.Material.Animation;
using SelneTro.Bridge.SingleFlow.Material.Audio;
using SelneTro.Bridge.SingleFlow.Material.Media;
using SelneTro.Bridge.SingleFlow.Material.Transition;
using SelneTro.Common.Utls;
using SelneTro.Common.WebService;
using SelneTro.ElementsManager.ITF;
using SelneTro.Models;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ResourceUpdateModels;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>The Material jobs: the material panels (built without their WPF constructors) over the registered services.</summary>
    [Collection("Host")]
    public class MaterialTests
    {
        /// <summary>
        /// One controller resolves every interface field Panel fills and the cache lookup after a
        /// download, so panels and assertions go through the same service source.
        /// </summary>
        private static readonly DataServiceController Services = new DataServiceController();

        /// <summary>A panel as MaterialMergeController makes it, its fields filled as its constructor (which reads
        /// Application.Current) would: the registered services, empty lists, the event handler.</summary>
        private static T Panel<T>(ResourceTypes type, MaterialCategoryType category, Action<MaterialEventEntity> onEvent = null)
        {
            // GetUninitializedObject allocates the panel with every field at its default and runs
            // no constructor.
            var panel = (T)FormatterServices.GetUninitializedObject(typeof(T));
            // GetFields with DeclaredOnly lists only one class's own fields, so the loop climbs
            // the base types to reach private fields declared in MaterialController and above.
            for (Type t = typeof(T); t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields are chosen by type: the event callback gets onEvent, material lists
                    // get empty lists unless their name starts with _lstSys, IWebService gets an
                    // HttpWebService, any other interface is resolved through GetService made
                    // generic for that field type at run time, and everything else stays at its
                    // default.
                    object value = field.FieldType == typeof(Action<MaterialEventEntity>) ? onEvent
                        : field.FieldType == typeof(List<MaterialModel>) && !field.Name.StartsWith("_lstSys") ? new List<MaterialModel>()
                        : field.FieldType == typeof(IWebService) ? new HttpWebService(null)
                        : field.FieldType.IsInterface ? typeof(DataServiceController).GetMethod("GetService").MakeGenericMethod(field.FieldType).Invoke(Services, null)
                        : null;
                    // A null choice leaves the field untouched, so a panel built without onEvent
                    // keeps a null callback.
                    if (value != null)
                        field.SetValue(panel, value);
                }
            // ResourceType and CategoryType are set by reflection on the MaterialController
            // properties; for a type outside that hierarchy the two arguments are ignored.
            if (panel is MaterialController)
            {
                typeof(MaterialController).GetProperty("ResourceType").SetValue(panel, type);
                typeof(MaterialController).GetProperty("CategoryType").SetValue(panel, category);
            }
            return panel;
        }

        private static MaterialEventEntity Next(BlockingCollection<MaterialEventEntity> events)
        {
            // A missing event fails the assertion after 60 seconds instead of blocking the test
            // run.
            Assert.True(events.TryTake(out var entity, 60000));
            return entity;
        }

        private static string[] Names(MaterialEventEntity entity) => entity.Materials.Select(m => m.DisplayName).ToArray();

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The store stand-in on the configured port, serving one file at folder-relative path.</summary>
        private static HttpListener Store(string path, byte[] content)
        {
            string folder = NewFolder();
            // The subfolders of the relative path are created first, since WriteAllBytes does not
            // create directories.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
            File.WriteAllBytes(Path.Combine(folder, path), content);
            // The listener port comes from the materialStoreUrl app setting, so downloads the
            // panels make against that address are served from this folder.
            return Stubs.Store.Program.Start(new Uri(ConfigurationManager.AppSettings["materialStoreUrl"]).Port, folder);
        }

        [Fact]
        public async Task LoadCategory_and_LoadCategoryItems_read_the_catalogue()
        {
            // Removes any OnlineAnimation.json from the local configs folder so the catalogue is
            // built by this load.
            File.Delete(Path.Combine(PathUtils.LocalConfigsPath, "OnlineAnimation.json"));
            var events = new BlockingCollection<MaterialEventEntity>();
            var panel = Panel<AnimationController>(ResourceTypes.Animation, MaterialCategoryType.Animation, events.Add);

            Task loading = panel.LoadCategory();
            // Asking for a category before LoadCategory finishes must still produce its items, so
            // the two events may arrive in either order and are picked out by status below.
            panel.LoadCategoryItems("Fun"); // picked while the catalogue still loads
            await loading;
            var first = new[] { Next(events), Next(events) };
            var categories = first.Single(e => e.Status == MaterialEventType.RefreshCategory);
            // The catalogue's own categories follow a leading All, which is marked as the default.
            Assert.Equal(new[] { "All", "Basic", "Fun" }, categories.Categories.Select(c => c.CategoryName));
            Assert.True(categories.Categories[0].Default);

            var items = first.Single(e => e.Status == MaterialEventType.RefreshCategoryItems);
            Assert.Equal(new[] { "Bounce", "Spin" }, Names(items));
            Assert.All(items.Materials, m => Assert.Equal(MaterialType.Animation, m._Type));
            // All lists every animation across the categories, four in this catalogue.
            panel.LoadCategoryItems("All");
            Assert.Equal(4, Next(events).Materials.Count);
        }

        [Fact]
        public async Task Download_from_the_store_lands_in_the_cache_with_progress_and_the_item_is_then_local()
        {
            string name = Guid.NewGuid().ToString("N") + ".mp3";
            // 300000 bytes, each the low byte of its index, give a payload whose exact content can
            // be compared after the download.
            byte[] content = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            var events = new BlockingCollection<MaterialEventEntity>();
            var progress = new ConcurrentQueue<DownloadEventHandleModel>();
            var panel = Panel<AudioController>(ResourceTypes.Music, MaterialCategoryType.Music, events.Add);
            panel.SetDownLoadProgressUpdate(progress.Enqueue);
            using (var store = Store("Music/Upbeat/" + name, content))
            {
                panel.LoadCategoryItems("Upbeat");
                // The store's file appears under the Upbeat category and is not yet downloaded.
                var material = Next(events).Materials.Single(m => m.FileName == name);
                Assert.False(material.IsDownload);

                // The download works on a proxy wrapping the material; both the proxy and the
                // wrapped model must end up marked as downloaded.
                var proxy = new MaterialModelProxy { RealData = material };
                await panel.MultipleDownloadAsync(new List<MaterialModelProxy> { proxy });

                Assert.True(proxy.IsDownload && material.IsDownload);
                Assert.Equal(content, File.ReadAllBytes(material.SourceFileAddress));
                // The file lands under the resource cache path, with a 100 percent report while
                // downloading and a final report that is no longer downloading.
                Assert.StartsWith(PathUtils.ResCachePath, material.SourceFileAddress);
                Assert.Contains(progress, p => p.IsDownloading && p.ProgressValue == 100);
                Assert.False(progress.Last().IsDownloading);
            }
            // With the store gone, the item is still listed (from the cached list) and is local.
            var again = Services.GetService<IElementsService>().LoadMaterials(ResourceTypes.Music).Item2.Single(m => m.FileName == name);
            Assert.True(again.IsDownload);
        }

        [Fact]
        public async Task A_lost_online_material_is_fetched_again_and_a_missing_one_is_reported()
        {
            string name = Guid.NewGuid().ToString("N") + ".zip";
            // lost has a matching file in the store under Transition/Wipe; gone has none, so only
            // lost can be fetched.
            var lost = new MaterialModel { ID = "Transition/" + name, FileName = name, _Type = MaterialType.transition };
            var gone = new MaterialModel { ID = "Transition/gone.zip", FileName = "gone.zip", _Type = MaterialType.transition };
            var reports = new List<Tuple<string, bool, int>>();
            var ui = new List<DownloadEventHandleModel>();
            var events = new BlockingCollection<MaterialEventEntity>();
            var panel = Panel<TransitionController>(ResourceTypes.Transition, MaterialCategoryType.Transition, events.Add);
            using (var store = Store("Transition/Wipe/" + name, new byte[] { 1, 2, 3 }))
            {
                panel.LoadCategoryItems("Wipe");
                // The panel's listed item is a separate object with the same ID as lost, and it is
                // never passed to the downloader.
                var listed = Next(events).Materials.Single(m => m.ID == lost.ID);

                // The downloader gets its own uninitialised panel; the per-item callback records
                // ID, success and percent, dropping the total, and ui collects the progress
                // models.
                await Panel<LostOnlineMaterialController>(ResourceTypes.None, MaterialCategoryType.None)
                    .Download(new List<MaterialModel> { lost, gone }, (id, done, total, percent) => reports.Add(Tuple.Create(id, done, percent)), ui.Add);

                Assert.True(lost.IsDownload);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(lost.SourceFileAddress));
                Assert.Equal(Tuple.Create(lost.ID, true, 100), reports.Last(r => r.Item1 == lost.ID));
                Assert.False(gone.IsDownload);
                // gone comes after lost in the input list, and its failure with 0 percent is the
                // last report.
                Assert.Equal(Tuple.Create(gone.ID, false, 0), reports.Last());

                // The last UI report for lost names the Transition resource type.
                var fetched = ui.Last(u => u.MaterialModel == lost);
                Assert.Equal(ResourceTypes.Transition, fetched.ResourceType);
                // The listed item stays undownloaded until that report is handed to the transition
                // panel, which then marks it and takes the same cached file path.
                Assert.False(listed.IsDownload);
                panel.LoadMaterialResource(fetched);
                Assert.True(listed.IsDownload);
                Assert.Equal(lost.SourceFileAddress, listed.SourceFileAddress);
            }
        }

        [Fact]
        public void A_lost_Animation_material_reaches_the_Animation_panel_through_MaterialMergeController()
        {
            string name = Guid.NewGuid().ToString("N") + ".zip";
            var events = new BlockingCollection<MaterialEventEntity>();
            var progress = new BlockingCollection<DownloadEventHandleModel>();
            var panel = Panel<AnimationController>(ResourceTypes.Animation, MaterialCategoryType.Animation, events.Add);
            panel.SetDownLoadProgressUpdate(progress.Add);
            // MaterialMergeController as InitMaterialControllers fills it (the panels' constructors read Application.Current).
            var merge = EditStatusRecentTests.Without<MaterialMergeController>(("materialControllers", new Dictionary<ResourceTypes, MaterialController> { [ResourceTypes.Animation] = panel }),
                ("_lostOnlineMaterialController", Panel<LostOnlineMaterialController>(ResourceTypes.None, MaterialCategoryType.None)));
            using (var store = Store("Animation/Fun/" + name, new byte[] { 4, 5 }))
            {
                panel.LoadCategoryItems("Fun");
                var listed = Next(events).Materials.Single(m => m.ID == "Animation/" + name);
                // A separate model with the listed item's ID, file name and type; the listed item
                // itself is never passed in.
                var lost = new MaterialModel { ID = listed.ID, FileName = name, _Type = listed._Type };
                var done = new BlockingCollection<bool>();
                // The test waits on the queue-completion callback rather than on the route's
                // return; the per-item and config callbacks do nothing.
                EditStatusRecentTests.Route(merge, "DownloadLostOnlineResources", new LostOnlineMaterialDownloadEntity { LostOnlineMaterials = new List<MaterialModel> { lost },
                    DownloadEventHandle = (id, ok, total, percent) => { }, ConfigDownloadCompletionHandle = () => { }, DownloadQueueCompletionHandle = () => done.Add(true) });
                Assert.True(done.TryTake(out _, 60000));
                // The Animation panel's progress handler saw the lost model downloaded, and the
                // item in its list is marked as well.
                Assert.Contains(progress, p => p.MaterialModel == lost && p.MaterialModel.IsDownload);
                Assert.True(listed.IsDownload);
            }
        }

        [Fact]
        public void Search_and_Sort_order_the_local_media()
        {
            var events = new BlockingCollection<MaterialEventEntity>();
            var media = Panel<MediaController>(ResourceTypes.Material, MaterialCategoryType.Media, events.Add);
            // Three videos whose names differ in case, each created in a different month.
            foreach (var (name, month) in new[] { ("city", 3), ("beach", 1), ("Birthday", 2) })
                media.ImportMaterial(new MaterialModel { DisplayName = name, SourceFileAddress = name + ".mp4", Category = MediaType.Videos, CreatedDate = new DateTime(2024, month, 1) });

            media.LoadCategoryItems("My Album", "Name", "Ascending");
            // Name order ignores case: an ordinal comparison would put Birthday before beach.
            Assert.Equal(new[] { "beach", "Birthday", "city" }, Names(Next(events)));
            // Search keeps the names matching B in either case, dropping city, and Descending puts
            // Birthday before beach.
            media.Search("B", "Name", "Descending");
            Assert.Equal(new[] { "Birthday", "beach" }, Names(Next(events)));
            // Sort reorders the current search result by creation date, January's beach before
            // February's Birthday, without bringing city back.
            media.Sort("CreateTime", "Ascending");
            Assert.Equal(new[] { "beach", "Birthday" }, Names(Next(events)));
            // The empty search lists all three again, and the Pictures category that follows is
            // empty because every import was a video.
            media.Search("", "CategoryName", "Ascending");
            media.LoadCategoryItems(MediaType.Pictures, "Name", "Ascending");
            Assert.Equal(3, Next(events).Materials.Count);
            Assert.Empty(Next(events).Materials);
        }

        [Fact]
        public async Task Import_keeps_the_usable_files_and_FilterImportMaterial_drops_the_rest()
        {
            string folder = NewFolder();
            // Only the first three files are imported; never-imported.mov exists on disk but is
            // offered only to FilterImportMaterial.
            string[] files = new[] { "clip.mp4", "photo.PNG", "notes.txt", "never-imported.mov" }.Select(f => Path.Combine(folder, f)).ToArray();
            foreach (string file in files)
                File.WriteAllText(file, "x");
            var media = Panel<MediaController>(ResourceTypes.Material, MaterialCategoryType.Media);
            foreach (string file in files.Take(3))
                Assert.True(media.ImportMaterial(new MaterialModel { DisplayName = Path.GetFileName(file), SourceFileAddress = file }));
            // A second import of an already imported path is refused, as is null.
            Assert.False(media.ImportMaterial(new MaterialModel { SourceFileAddress = files[0] }));
            Assert.False(media.ImportMaterial(null));
            // SaveMaterial persists the imported list so a new panel can restore it with
            // RestExtMaterial.
            media.SaveMaterial(null);

            var next = Panel<MediaController>(ResourceTypes.Material, MaterialCategoryType.Media);
            await next.RestExtMaterial(null);
            // Of the four paths only clip.mp4 and photo.PNG come back as import materials, in
            // input order and typed from their extensions; the uppercase .PNG still counts as a
            // picture.
            var found = next.FilterImportMaterial(files.ToList());

            Assert.Equal(files.Take(2), found.ImportMaterials.Select(m => m.SourceFileAddress));
            Assert.Equal(new[] { MaterialType.Video, MaterialType.Pictures }, found.ImportMaterials.Select(m => m._Type).ToArray());
            Assert.Equal(new[] { MediaType.Videos, MediaType.Pictures }, found.ImportMaterials.Select(m => m.Category));
            Assert.Empty(found.ProjectMaterials);
        }

        [Fact]
        public void DeleteMaterial_removes_an_imported_picture_and_its_thumbnail_but_never_a_system_one()
        {
            string thumb = Path.Combine(NewFolder(), "thumb.png");
            File.WriteAllText(thumb, "x");
            var media = Panel<MediaController>(ResourceTypes.Material, MaterialCategoryType.Media);
            var picture = new MaterialModel { SourceFileAddress = "a.png", _Type = MaterialType.Pictures, ThumImagePath = thumb };
            // A system material is imported alongside the picture to show that deletion passes it
            // over.
            var system = new MaterialModel { SourceFileAddress = "b.mp4", IsSystem = true };
            media.ImportMaterial(picture);
            media.ImportMaterial(system);

            // Deleting both leaves only the system material and removes the picture's thumbnail
            // file from disk.
            media.DeleteMaterial(new List<MaterialModel> { picture, system });

            Assert.Equal(new[] { system }, media.GetAllMediaExtMaterial());
            Assert.False(File.Exists(thumb));
        }

        [Fact]
        public void LoadOnlineMaterialType_lists_the_catalogue_types_and_an_unknown_type_has_no_materials()
        {
            // A fresh controller, separate from the shared Services field.
            var services = new DataServiceController();
            var types = (List<ResourceTypes>)new OnlineMaterialTypeController().LoadOnlineMaterialType();
            // The online types come back in this fixed order.
            Assert.Equal(new[] { ResourceTypes.Animation, ResourceTypes.Filter, ResourceTypes.clip, ResourceTypes.Font, ResourceTypes.Motion, ResourceTypes.Transition, ResourceTypes.Music, ResourceTypes.BubbleText }, types.ToArray());

            // An unknown resource type yields two empty lists rather than null or an exception.
            var unknown = services.GetService<IElementsService>().LoadMaterials(ResourceTypes.Unknown);
            Assert.Empty(unknown.Item1);
            Assert.Empty(unknown.Item2);
        }
    }
}
