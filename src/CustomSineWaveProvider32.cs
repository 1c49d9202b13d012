/*
 * Sine source whose samples are the base provider's wave, at its default 0.25 amplitude, scaled
 * again by a factor clamped to 0..1; Read fills the buffer through the base class, then multiplies
 * each sample.
 */
using NAudio.Wave;
using System;

namespace WpfApp1
{
    public class CustomSineWaveProvider32 : SineWaveProvider32
    {
        private float amplitude = 0.25f;

        // 构造函数可以接受额外的参数来设置幅度等  
        public CustomSineWaveProvider32(float frequency, float amplitude)
            : base(frequency) // 调用基类构造函数  
        {
        
            this.amplitude = Math.Max(0f, Math.Min(1f, amplitude)); // 限制幅度在 0 到 1 之间  
        }

        // 公共属性来设置和获取幅度  
        public float Amplitude
        {
            get { return amplitude; }
            set { amplitude = Math.Max(0f, Math.Min(1f, value)); } // 限制幅度在 0 到 1 之间  
        }

        // 覆盖 Read 方法以自定义行为  
        public override int Read(float[] buffer, int offset, int sampleCount)
        {
            // The base Read returns sampleCount, so every requested sample is scaled; for example,
            // Amplitude 0.5 gives a peak of 0.25 × 0.5 = 0.125.
            int sampleRequested = base.Read(buffer, offset, sampleCount); // 读取原始正弦波数据  

            // 应用幅度到实际读取的数据  
            for (int i = 0; i < sampleRequested; i++)
            {
                buffer[offset + i] *= this.amplitude; // 使用新的幅度  
            }

            return sampleRequested; // 返回实际读取的样本数（这里与基类的返回值相同，因为我们没有修改长度）  
        }
    }
}
