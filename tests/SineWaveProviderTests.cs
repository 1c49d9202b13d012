using System;
using Xunit;

namespace WpfApp1.Tests
{
    public class SineWaveProviderTests
    {
        private const int SampleRate = 44100;

        /// <summary>
        /// Sets the provider up as the PlaySineWave methods do, reads 8 samples at offset 2 of a
        /// buffer of 12, and checks them against amplitude * sin(2 * pi * n * 440 / 44100).
        /// </summary>
        private static void AssertReadsSineFromOffset(SineWaveProvider32 provider, float amplitude)
        {
            provider.SetWaveFormat(SampleRate, 1);
            var buffer = new float[12];
            Array.Fill(buffer, 9f);

            int read = provider.Read(buffer, 2, 8);

            Assert.Equal(8, read);
            Assert.Equal(9f, buffer[0]);
            Assert.Equal(9f, buffer[1]);
            for (int n = 0; n < 8; n++)
            {
                Assert.Equal(amplitude * (float)Math.Sin((2 * Math.PI * n * 440f) / SampleRate), buffer[2 + n], 6);
            }
            Assert.Equal(9f, buffer[10]);
            Assert.Equal(9f, buffer[11]);
        }

        // Voices 2 and 3, as PlaySineWave2 and PlaySineWave3 make them.
        [Fact]
        public void Read_FillsSineFromOffsetAndLeavesTheRestAlone()
        {
            AssertReadsSineFromOffset(new SineWaveProvider32(440f, 0.25f), 0.25f);
        }

        [Fact]
        public void Read_RestartsTheSampleIndexAfterOneSecond()
        {
            // Without the restart, sample 44100 at 440.25 Hz would be a quarter cycle on: 0.25.
            var provider = new SineWaveProvider32(440.25f, 0.25f);
            provider.SetWaveFormat(SampleRate, 1);
            var buffer = new float[SampleRate + 1];

            provider.Read(buffer, 0, buffer.Length);

            Assert.Equal(buffer[0], buffer[SampleRate]);
        }

        // Voice 1, as PlaySineWave1 makes it: the base keeps its default 0.25.
        [Fact]
        public void Voice1_PlaysAtTheBaseDefaultAmplitude()
        {
            var provider = new CustomSineWaveProvider32(440f, 0.25f);
            provider.Amplitude = 1f;

            AssertReadsSineFromOffset(provider, 0.25f);
        }

        [Fact]
        public void Read_ScalesTheBaseSamplesByAmplitude()
        {
            AssertReadsSineFromOffset(new CustomSineWaveProvider32(440f, 0.5f), 0.125f);
        }

        [Fact]
        public void Amplitude_IsClampedToZeroToOne()
        {
            Assert.Equal(1f, new CustomSineWaveProvider32(440f, 1.5f).Amplitude);
            Assert.Equal(0f, new CustomSineWaveProvider32(440f, -0.2f).Amplitude);

            var provider = new CustomSineWaveProvider32(440f, 0.5f);
            provider.Amplitude = 1.5f;
            Assert.Equal(1f, provider.Amplitude);
            provider.Amplitude = -0.2f;
            Assert.Equal(0f, provider.Amplitude);
        }
    }
}
