/*
 * Checks the frames ProDeviceColorEffectsController publishes on OnNextFrame for two channels' LED
 * settings. Each test sets up a bounded Rx query over OnNextFrame, lets Wait subscribe to it and
 * block with a ten-second timeout, then stops the controller. The using block disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using CyvaVan.Common.LedEffects.ProDevices;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using Xunit;

namespace CyvaVan.Tests
{
    public class LedEffectsTests
    {
        /// <summary>
        /// One group of 10 LEDs with a static color type, at fast speed, in the given mode and
        /// colors, on an RGB strip at the given brightness.
        /// </summary>
        private static ProDeviceChannelColorSettings Channel(LedStripGroupMode mode, RgbColor first, RgbColor second, byte brightness)
        {
            var group = new LedStripGroup { Mode = mode, ColorFirst = first, ColorSecond = second, ColorType = LedStripColorType.Static, Speed = LedStripGroupSpeed.Fast, Length = 10 };
            return new ProDeviceChannelColorSettings(new List<LedStripGroup> { group }, LedStripMode.RGBLedStrip, brightness);
        }

        [Fact]
        public void ControllerSendsFramesOfEachChannelsGroupEffect()
        {
            var red = new RgbColor(200, 0, 0);
            var blue = new RgbColor(0, 0, 200);
            using (var controller = new ProDeviceColorEffectsController())
            {
                controller.Setup(Channel(LedStripGroupMode.Static, red, blue, 33), Channel(LedStripGroupMode.Strobing, red, blue, 100));
                // This only builds the query. Wait subscribes to it after Resume and blocks until
                // 30 frames have arrived or ten seconds have passed.
                var frames = controller.OnNextFrame.Take(30).ToList();
                controller.Resume();
                var received = frames.Timeout(TimeSpan.FromSeconds(10)).Wait();
                controller.Stop();

                var first = received[0];
                // A frame's first channel covers every LED of a default strip: the default LED
                // count times the default part count.
                Assert.Equal(LedStripModeHelper.DefaultStripLedCount * LedStripModeHelper.DefaultStripPartCount, first.FirstChannel.Length);
                // At brightness 33, the red 200 of the first channel's 10 static LEDs shows as 50
                // in the frame.
                Assert.All(first.FirstChannel.Take(10), c => Assert.Equal(new RgbColor(50, 0, 0), c));
                // LEDs past the group's length of 10 stay empty.
                Assert.All(first.FirstChannel.Skip(10), c => Assert.True(c.IsEmpty));
                Assert.Equal(new[] { LedStripGroupMode.Strobing }, first.SecondGroupModes);
                // Across the 30 frames, the strobing second channel's first LED shows red, blue
                // and dark.
                var strobes = received.Select(f => f.SecondChannel[0]).ToList();
                Assert.Contains(red, strobes);
                Assert.Contains(blue, strobes);
                Assert.Contains(strobes, c => c.IsEmpty);
            }
        }

        [Fact]
        public void ChannelGroupsMergeOverAllTheirLedsAndAnIoGroupNeedsNoLogoGroup()
        {
            var red = new RgbColor(200, 0, 0);
            // Two channel-type groups of 10 LEDs each.
            var channel = Enumerable.Range(0, 2).Select(i => new LedStripGroup { Mode = LedStripGroupMode.RearColorRotate, Type = LedStripGroupType.Channel, ColorFirst = red, ColorType = LedStripColorType.Static, Length = 10 }).ToList();
            var io = new List<LedStripGroup> { new LedStripGroup { Mode = LedStripGroupMode.Static, Length = 10 }, new LedStripGroup { Mode = LedStripGroupMode.Off, Type = LedStripGroupType.CrystalIoLed } };
            // A settings object made from a static group and an Off group of type CrystalIoLed
            // keeps exactly these two groups, with nothing added.
            Assert.Equal(2, new ProDeviceChannelColorSettings(io, LedStripMode.RGBLedStrip, 100).GroupsSettings.Count);
            using (var controller = new ProDeviceColorEffectsController())
            {
                controller.Setup(new ProDeviceChannelColorSettings(channel, LedStripMode.RGBLedStrip, 100), Channel(LedStripGroupMode.Static, red, red, 100));
                var frame = controller.OnNextFrame.Take(1).Timeout(TimeSpan.FromSeconds(10)).ToList();
                controller.Resume();
                var first = frame.Wait()[0];
                controller.Stop();

                // 20 lit LEDs means both channel groups' lengths are merged into the first
                // channel.
                Assert.Equal(20, first.FirstChannel.Count(c => !c.IsEmpty));
            }
        }

        [Fact]
        public void FramesFollowASetupThatComesAfterResume()
        {
            var red = new RgbColor(200, 0, 0);
            using (var controller = new ProDeviceColorEffectsController())
            {
                controller.Resume();
                // The frames asked for before Setup fail; the frame loop goes on after them.
                System.Threading.Thread.Sleep(200);
                controller.Setup(Channel(LedStripGroupMode.Static, red, red, 100), Channel(LedStripGroupMode.Static, red, red, 100));
                // After the late Setup, five frames still arrive within the timeout.
                var frames = controller.OnNextFrame.Take(5).ToList().Timeout(TimeSpan.FromSeconds(10)).Wait();
                controller.Stop();

                Assert.Equal(5, frames.Count);
            }
        }
    }
}
