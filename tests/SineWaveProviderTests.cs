using System;
using WpfApp1;
using Xunit;

namespace WpfApp1.Tests
{
    public class SineWaveProviderTests
    {
        private const int SampleRate = 44100;

        private static float Sine(float amplitude, int n, float frequency)
        {
            return amplitude * (float)Math.Sin((2 * Math.PI * n * frequency) / SampleRate);
        }

        // Voices 2 and 3, as PlaySineWave2 and PlaySineWave3 set them up.
        [Fact]
        public void Read_FillsSineFromOffsetAndLeavesTheRestAlone()
        {
            var provider = new SineWaveProvider32(440f, 0.25f);
            provider.SetWaveFormat(SampleRate, 1);
            var buffer = new float[12];
            Array.Fill(buffer, 9f);

            int read = provider.Read(buffer, 2, 8);

            Assert.Equal(8, read);
            Assert.Equal(9f, buffer[0]);
            Assert.Equal(9f, buffer[1]);
            for (int n = 0; n < 8; n++)
            {
                Assert.Equal(Sine(0.25f, n, 440f), buffer[2 + n], 6);
            }
            Assert.Equal(9f, buffer[10]);
            Assert.Equal(9f, buffer[11]);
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

        // Voice 1, as PlaySineWave1 sets it up.
        [Fact]
        public void Voice1_PeaksAtTheBaseDefaultAmplitude()
        {
            var provider = new CustomSineWaveProvider32(SampleRate / 4f, 0.25f);
            provider.SetWaveFormat(SampleRate, 1);
            provider.Amplitude = 1f;
            var buffer = new float[2];

            provider.Read(buffer, 0, 2);

            Assert.Equal(0f, buffer[0], 6);
            Assert.Equal(0.25f, buffer[1], 6);
        }

        [Fact]
        public void Read_ScalesTheBaseSamplesByAmplitudeFromOffset()
        {
            var provider = new CustomSineWaveProvider32(440f, 0.5f);
            provider.SetWaveFormat(SampleRate, 1);
            var buffer = new float[6];
            Array.Fill(buffer, 9f);

            int read = provider.Read(buffer, 1, 4);

            Assert.Equal(4, read);
            Assert.Equal(9f, buffer[0]);
            for (int n = 0; n < 4; n++)
            {
                Assert.Equal(0.125f * (float)Math.Sin((2 * Math.PI * n * 440f) / SampleRate), buffer[1 + n], 6);
            }
            Assert.Equal(9f, buffer[5]);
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
