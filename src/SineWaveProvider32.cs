/*
 * Endless mono sine source for NAudio: each Read writes amplitude × sin(2π·f·n/rate) for a running
 * sample index n and reports the full count.
 */
using NAudio.Wave;
using System;

namespace WpfApp1
{
    public class SineWaveProvider32 : WaveProvider32
    {
        private float frequency;
        private int sample;
        private float amplitude;

        public SineWaveProvider32(float frequency, float amplitude = 0.25f)
        {
            this.frequency = frequency;
            this.amplitude = amplitude;
        }

        public override int Read(float[] buffer, int offset, int sampleCount)
        {
            int sampleRate = WaveFormat.SampleRate;
            for (int n = 0; n < sampleCount; n++)
            {
                buffer[n + offset] = amplitude* (float)Math.Sin((2 * Math.PI * sample * frequency) / sampleRate);
                sample++;
                // Wrapping n at the sample rate keeps it bounded; at 44100 Hz it returns to 0 once
                // per second.
                if (sample >= sampleRate) sample = 0;
            }
            return sampleCount;
        }
    }
}
