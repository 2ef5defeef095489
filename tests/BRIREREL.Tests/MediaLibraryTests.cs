/*
 * Builds an album folder of photos and recordings with thumbnails under the test's persistent
 * path. It then starts the app with a stored login and opens the media library from the menu,
 * checking it through the UI hierarchy. AddMedia writes each media file and thumbnail pair with
 * both times set to the chosen moment, and the day grouping and ordering are checked against those
 * times. OpenLibrary has to run after the files are added, because it waits for the first day
 * group to appear. Dispose removes the scene roots, the signed-in account and the save-file
 * variable so the next test starts empty.
 */
using System;
using System.IO;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J47: the media library opened from the menu over the album's folder (photos and
    /// recordings with their thumbnails, as the robot writes them): listed by day, one viewed, played
    /// and saved, several deleted.</summary>
    public class MediaLibraryTests : StandInTest
    {
        private const string View = "UIViewRoot/ViewMediaLibrary";
        private const string List = View + "/OverView/Content/VerticalScroll/content";
        /// <summary>
        /// Today at 10:00 and three days earlier at 09:00, so media fall into two day groups; the
        /// minutes added to mToday keep a file on the same day.
        /// </summary>
        private readonly DateTime mToday = DateTime.Today.AddHours(10), mEarlier = DateTime.Today.AddDays(-3).AddHours(9);

        public override void Dispose()
        {
            // Each name is destroyed in a loop until Find returns null, so every kept object with
            // that name goes, not only the first.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) UnityEngine.Object.DestroyImmediate(kept);
            }
            BRIREREL.Foundations.Singleton<global::Base.AppService.AccountManager>.Instance.DeleteModelsInFileAndMemory();
            // Unset so a later test's share does not write to this test's copy path.
            StandIns.SetNativeVariable("BRIREREL_SAVE_FILE", null);
            EventMachine.SetNull();
            base.Dispose();
        }

        /// <summary>A media file and its thumbnail ("name.jpg.thum.jpg"), taken at the given time; a
        /// recording's movie header holds its length.</summary>
        private string AddMedia(string name, DateTime taken, int seconds = 0)
        {
            string folder = Path.Combine(PersistentPath, "Media");
            Directory.CreateDirectory(folder);
            // VID_3.mp4 gets VID_3.jpg.thum.jpg and IMG_1.jpg gets IMG_1.jpg.thum.jpg; the delete
            // test checks that naming for the removed photo.
            string path = Path.Combine(folder, name), thumbnail = path.Replace(".mp4", ".jpg") + ".thum.jpg";
            if (name.EndsWith(".mp4"))
            {
                // mvhd, version 0: time scale 1 at +16, the duration in seconds at +20.
                var movie = new byte[32];
                "mvhd"u8.CopyTo(movie.AsSpan(4));
                // Only the low byte of each big-endian field is written, so durations above 255
                // seconds wrap; 75 gives the 01:15 the first test reads.
                movie[23] = 1;
                movie[27] = (byte)seconds;
                File.WriteAllBytes(path, movie);
            }
            else File.WriteAllBytes(path, Jpeg(1280, 720));
            File.WriteAllBytes(thumbnail, Jpeg(160, 96));
            foreach (var file in new[] { path, thumbnail })
            {
                // Creation and write times are set on both the media and its thumbnail, so
                // whichever one the library reads gives the same day and order.
                File.SetCreationTime(file, taken);
                File.SetLastWriteTime(file, taken);
            }
            return path;
        }

        /// <summary>
        /// A 32-byte picture whose header carries the height, then the width, as big-endian 16-bit
        /// values at bytes 7 to 10 (1280 becomes 5, 0), closed by its last two bytes; the first
        /// test reads 1280 back as the loaded texture's width.
        /// </summary>
        private static byte[] Jpeg(int width, int height)
        {
            var data = new byte[32];
            new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0 }.CopyTo(data, 0);
            data[30] = 0xFF;
            data[31] = 0xD9;
            return data;
        }

        private void OpenLibrary()
        {
            // Written before the reset, so the start that follows finds a stored token and the
            // privacy policy already agreed to, and goes to the menu.
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"stored-token\",\"PrivacyPolicy\":\"1\"}");
            Host.Reset();
            StandIns.StartWebStandIn();
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // The dumped tree is the failure message, showing what was built instead of the menu.
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewMenu/MediaLibraryButton") != null, 60), Host.Tree());
            Host.Click("UIViewRoot/ViewMenu/MediaLibraryButton");
            // Day 0 appearing means the library has scanned the folder and built at least one day
            // group.
            Assert.True(Host.RunUntil(() => Host.Find(List + "/Day 0") != null, 60));
        }

        private static int Cells(string day)
        {
            return Host.Find(List + "/" + day + "/Grid").transform.childCount;
        }

        [Fact]
        public void J47_the_album_is_listed_by_day_and_a_photo_is_viewed_and_saved_and_a_recording_played()
        {
            string earlier = AddMedia("IMG_1.jpg", mEarlier);
            AddMedia("IMG_2.jpg", mToday);
            AddMedia("VID_3.mp4", mToday.AddMinutes(5), 75);
            string copy = Path.Combine(PersistentPath, "saved.jpg");
            StandIns.SetNativeVariable("BRIREREL_SAVE_FILE", copy);
            OpenLibrary();

            // Newest day first, newest media first within a day; a recording shows its length.
            Assert.Equal(mToday.ToString("yyyy-MM-dd"), Host.Find(List + "/Day 0/DateText").GetComponent<Text>().text);
            Assert.Equal(mEarlier.ToString("yyyy-MM-dd"), Host.Find(List + "/Day 1/DateText").GetComponent<Text>().text);
            // Today holds IMG_2 and VID_3, the earlier day only IMG_1.
            Assert.Equal(2, Cells("Day 0"));
            Assert.Equal(1, Cells("Day 1"));
            // Cell 0 is VID_3, taken five minutes after IMG_2; 75 seconds reads 01:15, and the
            // photo in Cell 1 hides its time text.
            Assert.Equal("01:15", Host.Find(List + "/Day 0/Grid/Cell 0/TimeText").GetComponent<Text>().text);
            Assert.False(Host.Find(List + "/Day 0/Grid/Cell 1/TimeText").activeSelf);

            // The photo's page shows the full picture once the album has it, and saves a copy.
            Host.Click(List + "/Day 1/Grid/Cell 0");
            // One step lets the detail page load the full picture before its state is checked.
            Host.Step();
            Assert.True(Host.Find(View + "/Detail/DragView/Photo").activeInHierarchy);
            Assert.Equal(1280, Host.Find(View + "/Detail/DragView/Photo/Image").GetComponent<RawImage>().texture.width);
            Host.Click(View + "/Detail/TopBar/ShareButton");
            // The copy goes to the path in BRIREREL_SAVE_FILE, set before opening; byte equality
            // shows the full photo was saved, not its thumbnail.
            Assert.True(Host.RunUntil(() => File.Exists(copy), 60));
            Assert.Equal(File.ReadAllBytes(earlier), File.ReadAllBytes(copy));

            // Back to the list, then the recording's page plays it.
            Host.Click(View + "/Detail/TopBar/BackButton");
            Assert.False(Host.Find(View + "/Detail").activeSelf);
            Host.Click(List + "/Day 0/Grid/Cell 0");
            // A short run lets the recording's page read the length from the movie header.
            Host.Run(0.2);
            Assert.Equal("01:15", Host.Find(View + "/Detail/DragView/Video/Slider/TotalTimeText").GetComponent<Text>().text);
            Host.Click(View + "/Detail/DragView/Video/VideoImage/PlayButton");
            // After 1.2 seconds of playing, the slider must stand at 1 or more.
            Host.Run(1.2);
            Assert.True(Host.Find(View + "/Detail/DragView/Video/Slider").GetComponent<Slider>().value >= 1f);
        }

        [Fact]
        public void Media_picked_across_days_are_deleted_with_their_thumbnails_and_an_emptied_day_goes()
        {
            string earlier = AddMedia("IMG_1.jpg", mEarlier);
            string today = AddMedia("IMG_2.jpg", mToday);
            string kept = AddMedia("IMG_3.jpg", mToday.AddMinutes(5));
            OpenLibrary();

            Host.Click(View + "/OverView/TopBar/SelectButton");
            // Day 0 is ordered IMG_3 then IMG_2, so Cell 1 picks IMG_2, and Day 1's only cell
            // picks IMG_1.
            Host.Toggle(List + "/Day 0/Grid/Cell 1/DelToggle", true);
            Host.Toggle(List + "/Day 1/Grid/Cell 0/DelToggle", true);
            Assert.Equal("2 selected", Host.Find(View + "/OverView/DelTopBar/DelButton/SelectNum").GetComponent<Text>().text);
            Host.Click(View + "/OverView/DelTopBar/DelButton");
            Host.Step();
            // The delete is confirmed in the prompt layer; OK carries it out and the next step
            // applies it.
            Host.Click("UIViewRoot/InfoShowLayer/ViewInfoShow/BackGroundCopy/SelectPanel/OKButton");
            Host.Step();

            Assert.False(File.Exists(earlier) || File.Exists(earlier + ".thum.jpg") || File.Exists(today));
            Assert.True(File.Exists(kept));
            // Day 1 lost its only item, so its group is hidden; Day 0 keeps IMG_3, the normal top
            // bar returns in place of the selection bar, and the empty notice stays off.
            Assert.False(Host.Find(List + "/Day 1").activeSelf);
            Assert.Equal(1, Cells("Day 0"));
            Assert.True(Host.Find(View + "/OverView/TopBar").activeSelf);
            Assert.False(Host.Find(View + "/OverView/Content/EmptyText").activeSelf);
        }
    }
}
