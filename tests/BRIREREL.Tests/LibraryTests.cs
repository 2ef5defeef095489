/*
 * Tests two library parts on their own, without the app running: the server URL table's release
 * and debug entries, and a Scratch project saved with AES encryption and read back. The project
 * test checks that the saved text is unreadable and that a wrong key gives an invalid project.
 */
using System.IO;
using BRIREREL.Base.Service;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J74 (project model) and J75 (URL table): the library parts' own jobs.</summary>
    public class LibraryTests : StandInTest
    {
        [Fact]
        public void J75_the_url_table_gives_the_release_and_debug_addresses()
        {
            // defaultManager gives the table; GetURLString's second argument picks the debug entry
            // when true and the release entry when false.
            var urls = BRIRERELServerURLManager.defaultManager();
            Assert.Equal("https://flight.example/api/v2/geocoder_service/geoip", urls.GetURLString(BRIRERELServerURL.CountryCode));
            Assert.Equal("https://firmware-rd.example/loadconfig/geturl", urls.GetURLString(BRIRERELServerURL.FirmwareAddress, true));
            Assert.Equal("https://flight.example/loadconfig/geturl", urls.GetURLString(BRIRERELServerURL.FirmwareAddress, false));
        }

        [Fact]
        public void J74_a_project_saved_encrypted_reads_back()
        {
            const string key = "0123456789abcdef", iv = "fedcba9876543210";
            var project = new BRIRERELScratchProject();
            project.Title = "drive square";
            project.PythonCode = "robot_ctrl.set_mode(rm_define.robot_mode_free)";
            // AddAudioNode returns true once the node is added.
            Assert.True(project.AddAudioNode("beep", "wav", "3", "AAAA"));
            string path = Path.Combine(PersistentPath, "p.dsp");
            Assert.True(project.SaveWithAesEncrypt(path, key, iv));
            // The title is absent from the file's text, so the file is written encrypted.
            Assert.DoesNotContain("drive square", File.ReadAllText(path));

            var loaded = new BRIRERELScratchProject(File.ReadAllText(path), key, iv);
            Assert.True(loaded.IsValid());
            Assert.Equal("drive square", loaded.Title);
            Assert.Equal(project.PythonCode, loaded.PythonCode);
            // The Sign read back equals the saved one.
            Assert.Equal(project.Sign, loaded.Sign);
            // The audio data comes back by the node's file name.
            Assert.Equal("AAAA", loaded.GetAudioDataByFileName("beep"));

            var wrongKey = new BRIRERELScratchProject(File.ReadAllText(path), "ffffffffffffffff", iv);
            // A wrong key gives a project that is not valid, rather than an exception.
            Assert.False(wrongKey.IsValid());
        }
    }
}
