using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalvofen.Core.Models;
using Xunit;

namespace Dalvofen.Tests
{
    [Collection("serial")]
    public class UpdateTests
    {
        readonly SerialPair pair;
        public UpdateTests(SerialPair pair) => this.pair = pair;

        static byte[] Plain(int length) => Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();

        /// <summary>Runs an update and returns its events and the image the unit saved.</summary>
        async Task<(ConcurrentQueue<(int bag, int all, UpdateState state)> events, byte[] image)> Run(
            Bike bike, string unit, Action<byte[]> start, byte[] file, int seconds = 20, Action<Bike, int> onPacket = null)
        {
            var saved = Path.Combine(pair.Folder, unit + ".bin");
            File.Delete(saved);
            var events = new ConcurrentQueue<(int, int, UpdateState)>();
            var end = new TaskCompletionSource();
            bike.Functions.UpdateEvent += (bag, all, state) =>
            {
                events.Enqueue((bag, all, state));
                if (state == UpdateState.Updating) onPacket?.Invoke(bike, bag);
                if (state is UpdateState.UpdateCompleted or UpdateState.UpdateFailed) end.TrySetResult();
            };
            start(file);
            await Task.WhenAny(end.Task, Task.Delay(seconds * 1000));
            await Task.Delay(300);
            return (events, File.Exists(saved) ? File.ReadAllBytes(saved) : null);
        }

        [Fact]
        public async Task Motor_NewBoot_SendsValidatedImageWithHeader_AndReportsNewVersion()
        {
            using var bike = new Bike(pair, boot: "2.5.0");
            var file = CoreTests.MakeValidImage(600);
            var (events, image) = await Run(bike, "motor", bike.Functions.UpdateMC, file);
            Assert.Equal(UpdateState.WaitForBoot, events.First().state);
            Assert.Equal(Enumerable.Range(1, 6), events.Where(e => e.state == UpdateState.Updating).Select(e => e.bag).Distinct());
            Assert.Equal(UpdateState.UpdateCompleted, events.Last().state);
            Assert.Equal(file, image);
            Assert.Equal(new Version(2, 5, 0), bike.Functions.BootVersion);
            Assert.False(bike.Functions.UpdateMCFlag);
            Assert.Equal("V1.2.4", (await bike.Functions.GetMotorInfo()).FW);
        }

        [Fact]
        public async Task Motor_NewBoot_RejectsImageThatFailsValidation()
        {
            using var bike = new Bike(pair, boot: "2.5.0");
            var (events, image) = await Run(bike, "motor", bike.Functions.UpdateMC, Plain(700), 3);
            Assert.Equal(UpdateState.UpdateFailed, events.Last().state);
            Assert.DoesNotContain(events, e => e.state == UpdateState.Updating);
            Assert.Null(image);
        }

        [Fact]
        public async Task Motor_OldBoot_DropsHeaderOfValidatedImage_AndSendsOtherImagesWhole()
        {
            using (var bike = new Bike(pair, boot: "2.4.9"))
            {
                var file = CoreTests.MakeValidImage(500);
                var (_, image) = await Run(bike, "motor", bike.Functions.UpdateMC, file);
                Assert.Equal(file.Skip(128), image);
            }
            using (var bike = new Bike(pair, boot: "1.0.0"))
            {
                var file = Plain(300);
                var (events, image) = await Run(bike, "motor", bike.Functions.UpdateMC, file);
                Assert.Equal(UpdateState.UpdateCompleted, events.Last().state);
                Assert.Equal(file, image);
            }
        }

        [Theory]
        [InlineData("pbu")]
        [InlineData("hmi")]
        [InlineData("battery")]
        public async Task OtherUnits_UpdateToCompletion(string unit)
        {
            using var bike = new Bike(pair, pbu: "OBC");
            await bike.Functions.GetPBUInfo();
            Action<byte[]> start = unit switch
            {
                "pbu" => bike.Functions.UpdatePBU,
                "hmi" => bike.Functions.UpdateHMI,
                _ => bike.Functions.UpdateBMS,
            };
            var file = Plain(777);
            var (events, image) = await Run(bike, unit, start, file);
            Assert.Equal(UpdateState.UpdateCompleted, events.Last().state);
            Assert.Equal(7, events.Where(e => e.state == UpdateState.Updating).Max(e => e.bag));
            Assert.Equal(file, image);
        }

        [Fact]
        public async Task CancelUpdate_StopsMidway()
        {
            using var bike = new Bike(pair, boot: "1.0.0");
            var (events, image) = await Run(bike, "motor", bike.Functions.UpdateMC, Plain(128 * 20), 3,
                (b, bag) => { if (bag == 3) b.Functions.CancelUpdate(); });
            Assert.DoesNotContain(events, e => e.state == UpdateState.UpdateCompleted);
            Assert.True(events.Where(e => e.state == UpdateState.Updating).Max(e => e.bag) < 6);
            Assert.False(bike.Functions.UpdateMCFlag);
            Assert.Null(image);
        }

        [Fact]
        public async Task RefusedPackets_EndInUpdateFailedAfterElevenTries()
        {
            using var bike = new Bike(pair, boot: "1.0.0", refuseAll: true);
            var (events, _) = await Run(bike, "motor", bike.Functions.UpdateMC, Plain(1000), 10);
            Assert.Equal(UpdateState.UpdateFailed, events.Last().state);
            Assert.Equal(11, events.Count(e => e.state == UpdateState.Updating));
            Assert.False(bike.Functions.UpdateMCFlag);
            // The given-up update takes the buttons out of test mode: no more key presses come.
            int keys = 0;
            bike.Functions.KeyDownEvent += _ => keys++;
            await Task.Delay(500);
            Assert.Equal(0, keys);
        }

        [Theory]
        [InlineData("motor")]
        [InlineData("battery")]
        public async Task LostAcknowledgement_IsRecoveredByTheRetryTimer(string unit)
        {
            using var bike = new Bike(pair, boot: "1.0.0", dropAck: 3);
            var file = Plain(128 * 6);
            var (events, image) = await Run(bike, unit, unit == "motor" ? bike.Functions.UpdateMC : bike.Functions.UpdateBMS, file);
            Assert.Equal(UpdateState.UpdateCompleted, events.Last().state);
            Assert.Equal(2, events.Count(e => e.state == UpdateState.Updating && e.bag == 3));
            Assert.Equal(file, image);
        }
    }
}
