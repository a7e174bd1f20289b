/*
 * Tests the utility classes: connection string parsing and masking, a semaphore shared by two
 * threads, the logger's output layout, the ISO date styles, and memory and clock figures checked
 * against Linux /proc files. Each test stands alone, except that the logger test swaps the
 * logger's static writer and restores it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Oblafen.Utilities;
using Xunit;

namespace Oblafen.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void ConnectionStringBuilderParsesPairsAndMasksPasswords()
        {
            // The input has padded keys, a value containing '=', an empty value and a trailing
            // ';'. The count of 3 expects the empty "timeout=" to be dropped, and the "SERVER "
            // lookup expects keys to be trimmed and matched case-insensitively.
            var builder = new ConnectionStringBuilder(" Server =db01; PWD=secret==;timeout=;Password=two;");

            Assert.Equal(3, builder.Count);
            Assert.Equal("db01", builder["SERVER "]);
            string masked = builder.ToString(true);
            Assert.Contains("pwd=******;", masked);
            Assert.Contains("password=******;", masked);
            Assert.DoesNotContain("secret", masked);
            // Unmasked output must keep "secret==", so each pair splits on its first '=' only.
            Assert.Contains("pwd=secret==;", builder.ToString(false));
        }

        [Fact]
        public void SemaphoreMakesASecondThreadWaitUntilRelease()
        {
            var semaphore = new Oblafen.Utilities.Semaphore(1);
            Assert.True(semaphore.AcquireNoWait());
            Assert.False(semaphore.AcquireNoWait());

            var acquired = new ManualResetEvent(false);
            var waiter = new Thread(() => { semaphore.Acquire(); acquired.Set(); });
            waiter.Start();
            // The only permit is held, so this 300 ms wait should time out while the waiter
            // blocks.
            Assert.False(acquired.WaitOne(300));

            semaphore.Release();
            // The long timeout only bounds a hang; the waiter should wake soon after the release.
            Assert.True(acquired.WaitOne(5000));
            waiter.Join();
        }

        [Fact]
        public void LoggerWritesLevelLineMessageAndCauseChain()
        {
            // The writer is static and shared, so it is restored in finally even if Severe throws.
            TextWriter previous = OblafenLogger.TextWriter;
            var writer = new StringWriter();
            OblafenLogger.TextWriter = writer;
            try
            {
                var error = new ApplicationException("outer", new InvalidOperationException("inner"));
                new OblafenLogger("Oblafen.Tests.Sample").Severe("save failed", error);
            }
            finally
            {
                OblafenLogger.TextWriter = previous;
            }

            string[] lines = writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d [+-]\d\d:\d\d SEVERE Oblafen.Tests.Sample$", lines[0]);
            Assert.Equal("save failed", lines[1]);
            Assert.Equal("System.ApplicationException: outer", lines[2]);
            // Checked against the whole output, so the line holding the cause is not fixed.
            Assert.Contains("... caused by System.InvalidOperationException: inner", writer.ToString());
        }

        [Fact]
        public void IsoFormatReadableKeepsTheOffsetColonAndStandardDropsIt()
        {
            // Output is in local time, so the patterns let the hour, the day digit and the offset
            // vary; the 89 ms shows as ".089" only in StandardMS.
            var utc = new DateTime(2026, 3, 4, 5, 6, 7, 89, DateTimeKind.Utc);

            Assert.Matches(@"^2026-03-0\d \d\d:06:07 [+-]\d\d:\d\d$", IsoFormat.Date(utc, IsoFormatStyle.Readable));
            Assert.Matches(@"^2026030\dT\d\d0607[+-]\d{4}$", IsoFormat.Date(utc, IsoFormatStyle.Standard));
            Assert.Matches(@"^2026030\dT\d\d0607\.089[+-]\d{4}$", IsoFormat.Date(utc, IsoFormatStyle.StandardMS));
        }

        [Fact]
        public void ExtraSystemInformationReportsThisMachinesMemoryAndClockSpeed()
        {
            string memTotal = File.ReadLines("/proc/meminfo").First(line => line.StartsWith("MemTotal:"));
            // MemTotal is given in kB, so multiplying by 1024 gives bytes.
            Assert.Equal(long.Parse(Regex.Match(memTotal, @"\d+").Value) * 1024, ExtraSystemInformation.GetPhysicalMemoryCapacity());

            long clockSpeed = ExtraSystemInformation.GetProcessorCurrentClockSpeed();
            // A positive speed is required only when cpuinfo reports "cpu MHz".
            Assert.True(File.ReadAllText("/proc/cpuinfo").Contains("cpu MHz") ? clockSpeed > 0 : clockSpeed >= 0);
        }
    }
}
