/*
 * Tests that boot a scene in the Player host, drive it with axis, key, mouse and button commands
 * and with frame or time advances, then check camera, mesh, material, inventory and log state.
 * Boot writes each (asset, json) pair to a fresh temporary data directory as asset.json before
 * booting, so a scene can start from prepared save data. It then collects log messages from the
 * two frames it advances, which is why the world map test can check the messages its start-up
 * writes. Walk holds an input axis and then releases it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using HexEditor;
using Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The small helpers, each in the scene that places it.
    public class SmallPartsTests
    {
        /// <summary>
        /// Messages logged during Player.Boot itself come before the handler is attached; only
        /// those from the two following frames onward are collected.
        /// </summary>
        private static List<string> Boot(string scene, params (string asset, string json)[] saves)
        {
            var dir = Directory.CreateTempSubdirectory("small").FullName;
            foreach (var (asset, json) in saves) File.WriteAllText(Path.Combine(dir, asset + ".json"), json);
            Debug.echo = false;
            Player.Boot(scene, dataPath: dir);
            var logs = new List<string>();
            Application.logMessageReceived += (m, s, t) => logs.Add(m);
            Player.Frames(2);
            return logs;
        }

        /// <summary>
        /// Sets the axis, advances frames - 1 frames and sets it back to 0. For example,
        /// Walk("Vertical", 1, 27) holds Vertical at 1 across 26 advanced frames.
        /// </summary>
        private static void Walk(string axis, float value, int frames)
        {
            Player.Do($"axis {axis} {value}");
            Player.Frames(frames - 1);
            Player.Do($"axis {axis} 0");
        }

        [Fact]
        public void RoomEventTurnsTheCameraOrthographicAndPixelPerfectAndTheTKeyEndsIt()
        {
            Boot("Room");
            var rpm = Object.FindObjectOfType<RoomPlayerMovement>();
            // The two walks bring the player to the spot where E starts the room event; the camera
            // is still in perspective until then.
            Walk("Vertical", 1, 27);
            Walk("Horizontal", 1, 24);
            Assert.False(Camera.main.orthographic);
            Player.Do("key E");
            // The 2.5 s wait lets the event finish switching to ground plane 2 and orthographic
            // mode before the checks.
            Player.Wait(2.5f);
            Assert.Equal(2, rpm.groundPlaneIndex);
            Assert.True(Camera.main.orthographic);
            Assert.Equal(5.4f, Camera.main.orthographicSize, 3); // 1080 px / (100 px per unit * scale 1 * 2)
            Assert.Equal(1f, Player.Find("Room2/Picture").transform.localScale.x, 3); // one texel per screen pixel
            Player.Do("key T");
            // T ends the event: after 3 s the player is back on plane 0, the event flag is cleared
            // and perspective returns.
            Player.Wait(3);
            Assert.Equal(0, rpm.groundPlaneIndex);
            Assert.False(rpm.cameraControl.eventFlag);
            Assert.False(Camera.main.orthographic);
        }

        [Fact]
        public void RoomSpriteKeepsItsUprightYawAndThePillarIsSeeThrough()
        {
            Boot("Room");
            var sprite = Player.Find("Heroine/Sprite").transform;
            // The parent is tilted and turned; one frame later the child sprite's world rotation
            // must still be identity, within 0.01 degrees.
            Player.Find("Heroine").transform.rotation = Quaternion.Euler(20f, 90f, 0f);
            Player.Frames(1);
            Assert.True(Quaternion.Angle(Quaternion.identity, sprite.rotation) < 0.01f);
            var mat = Player.Find("Room0/Pillar").GetComponent<MeshRenderer>().material;
            Assert.Equal(0.3f, mat.color.a, 3);
            // 3000 is Unity's Transparent render queue. Together with alpha blending and ZWrite 0,
            // this lets objects behind the pillar show through its 0.3 alpha.
            Assert.Equal(3000, mat.renderQueue);
            Assert.True(mat.IsKeywordEnabled("_ALPHABLEND_ON"));
            Assert.Equal(0, mat.GetInt("_ZWrite"));
        }

        [Fact]
        public void MapMarkerBobsWhileThePlayerRestsAndTheTargetIsAPyramid()
        {
            Map.Boot();
            var marker = Player.Find("Player/Marker").transform;
            var mesh = marker.GetComponent<MeshFilter>().sharedMesh;
            // Four vertices at y = 0.3 form a flat diamond and one apex sits at y = -0.3. Two cap
            // triangles plus four side triangles give the 18 indices.
            Assert.Equal(new[] { new Vector3(0.25f, 0.3f, 0f), new Vector3(0f, 0.3f, 0.125f), new Vector3(-0.25f, 0.3f, 0f), new Vector3(0f, 0.3f, -0.125f), new Vector3(0f, -0.3f, 0f) }, mesh.vertices);
            Assert.Equal(18, mesh.triangles.Length);
            var ys = new List<float>();
            // Four samples taken 0.2 s apart must all lie between 1.5 and 1.8 and spread by more
            // than 0.1, so the marker moves while idle.
            for (int i = 0; i < 4; i++) { Player.Wait(0.2f); ys.Add(marker.localPosition.y); }
            Assert.All(ys, y => Assert.InRange(y, 1.5f, 1.8f));
            Assert.True(ys.Max() - ys.Min() > 0.1f, "it bobs while idle");
            // Pressing and releasing on tile (2, 1) starts a move. While the state is Moving, the
            // marker's height stays frozen over 0.3 s.
            Map.Point(2, 1);
            Player.Do("down");
            Player.Do("up");
            Player.Frames(5);
            Assert.Equal(PlayerState.Moving, Map.Mover.playerState);
            var y0 = marker.localPosition.y;
            Player.Wait(0.3f);
            Assert.Equal(y0, marker.localPosition.y);
            var pyramid = Player.Find("TargetEffect(Clone)").GetComponent<MeshFilter>().mesh;
            // 16 vertices with 18 indices fit 4 base vertices plus 3 separate vertices for each of
            // 4 side faces, making 6 triangles. (0.5, 1, 0.5) is the top point.
            Assert.Equal(16, pyramid.vertices.Length);
            Assert.Contains(new Vector3(0.5f, 1f, 0.5f), pyramid.vertices);
            Assert.Equal(18, pyramid.triangles.Length);
        }

        [Fact]
        public void MapCameraStaysOnItsPlaneAndAClickLogsTheUiElementUnderIt()
        {
            Map.Boot();
            var logs = Map.Logs();
            var vcam = Object.FindObjectOfType<CinemachineVirtualCamera>().transform;
            // The virtual camera is pushed off its plane. After one frame it stays above 21, while
            // the main camera is held at y = 20.
            vcam.position = new Vector3(4f, 27f, 3f);
            Player.Frames(1);
            Assert.True(vcam.position.y > 21f); // the vcam itself is off the plane
            Assert.Equal(20f, Camera.main.transform.position.y); // held on the plane y = 20
            Player.Do("mouse 1780 840"); // over the focus button
            Player.Do("down");
            Player.Do("up");
            Assert.Contains("Clicked on (front-most): Label", logs);
        }

        [Fact]
        public void BattleBuildingsScrollOnBothSidesAndTheDebugButtonsGrantItems()
        {
            Boot("Typing");
            var spawner = Object.FindObjectOfType<BuildingSpawner>();
            // Build.Get reads the spawner's field by name, giving the two building lists to
            // inspect.
            var left = (List<GameObject>)Build.Get(spawner, "buildingsLeft");
            var right = (List<GameObject>)Build.Get(spawner, "buildingsRight");
            Assert.Equal(14, left.Count);
            Assert.Equal(14, right.Count);
            var z = left.Select(b => b.transform.position.z).OrderBy(v => v).ToList();
            // Sorted z values step by exactly 5 between neighbours, so 14 buildings on a side span
            // 65 units.
            Assert.All(z.Zip(z.Skip(1)), p => Assert.Equal(5f, p.Second - p.First, 3));
            Assert.All(left.Concat(right), b =>
            {
                Assert.Equal(5f, Mathf.Abs(b.transform.position.x));
                Assert.InRange(b.transform.localScale.y, 1f, 10f);
                // y = -1 + height / 2 puts each building's base on y = -1; for example, a height
                // of 4 gives y = 1.
                Assert.Equal(-1f + b.transform.localScale.y / 2, b.transform.position.y, 3);
            });
            var first = left.Last();
            var z0 = first.transform.position.z;
            Player.Wait(1);
            // After 1 s the tracked building sits 5 units lower in z, a scroll of 5 units per
            // second. No building is left below z = -10.2.
            Assert.Equal(z0 - 5f, first.transform.position.z, 1);
            Assert.All(left, b => Assert.True(b.transform.position.z >= -10.2f));

            Player.Do("click AddItemButton");
            Player.Do("click AddRandomItemButton"); // W1_101 lies only in item 1's appear range
            var inventory = Assets.Get<PlayerInventory>().inventory;
            Assert.Equal(1, inventory.Single(i => i.id == 2).quantity);
            Assert.Equal(1, inventory.Single(i => i.id == 1).quantity);
        }

        [Fact]
        public void WorldMapLogsClearedStagesAndFillsTheRegionOutline()
        {
            // World 1 is unlocked, and its stages 1 and 3 of 5 are completed; world 2 has three
            // untouched stages.
            var logs = Boot("Open", ("WorldProgressData", "{\"worlds\":[{\"isUnlocked\":true,\"stages\":[{\"isCompleted\":true},{},{\"isCompleted\":true},{},{}]},"
                + "{\"stages\":[{},{},{}]}],\"currentWorldIndex\":0}"));
            // Only the completed stages are logged, in stage order, as w1-s1 and w1-s3.
            Assert.Equal(new[] { "クリア済み: w1-s1", "クリア済み: w1-s3" }, logs.Where(l => l.StartsWith("クリア済み")));
            var area = Player.Find("World1/Area1").GetComponent<MeshFilter>().mesh;
            // The outline is a 50 by 30 rectangle on y = 0, centred on the area, split into
            // triangles 0-1-2 and 0-2-3.
            Assert.Equal(new[] { new Vector3(-25f, 0f, -15f), new Vector3(-25f, 0f, 15f), new Vector3(25f, 0f, 15f), new Vector3(25f, 0f, -15f) }, area.vertices);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, area.triangles);
        }

        [Fact]
        public void PhoneNumberValidatorFormatsTenDigitsAndRejectsOthers()
        {
            var validator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
            string text = "";
            int pos = 0;
            // Each digit is accepted and returned as typed, while the validator rebuilds text into
            // the bracketed, spaced and hyphenated form.
            foreach (var ch in "1234567890") Assert.Equal(ch, validator.Validate(ref text, ref pos, ch));
            Assert.Equal("(123) 456-7890", text);
            // The caret ends at 14, the length of "(123) 456-7890". A letter returns '\0' and
            // leaves the text unchanged.
            Assert.Equal(14, pos);
            Assert.Equal('\0', validator.Validate(ref text, ref pos, 'a'));
            Assert.Equal("(123) 456-7890", text);
        }
    }
}
