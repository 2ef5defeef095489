// Stand-in for Steve Hageman's DSPLib (not served by the package registry here): the members the
// app calls. FFT gives the single-sided spectrum (0 Hz to Fs/2, N/2 + 1 points) scaled by 1/N,
// from a plain radix-2 transform of the zero-padded input.
using System;
using System.Numerics;

namespace DSPLib
{
    public class FFT
    {
        private uint mLengthTotal;

        /// <summary>inputDataLength + zeroPaddingLength must be a power of two.</summary>
        public void Initialize(uint inputDataLength, uint zeroPaddingLength = 0)
        {
            mLengthTotal = inputDataLength + zeroPaddingLength;
        }

        public Complex[] Execute(double[] timeSeries)
        {
            int n = (int)mLengthTotal;
            var x = new Complex[n];
            for (int i = 0; i < n && i < timeSeries.Length; i++) x[i] = timeSeries[i];
            // Bit-reversed order, then the butterflies.
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { var t = x[i]; x[i] = x[j]; x[j] = t; }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                var w = Complex.FromPolarCoordinates(1, -2 * Math.PI / len);
                for (int i = 0; i < n; i += len)
                {
                    Complex wk = 1;
                    for (int k = 0; k < len / 2; k++)
                    {
                        var a = x[i + k];
                        var b = x[i + k + len / 2] * wk;
                        x[i + k] = a + b;
                        x[i + k + len / 2] = a - b;
                        wk *= w;
                    }
                }
            }
            var result = new Complex[n / 2 + 1];
            for (int i = 0; i < result.Length; i++) result[i] = x[i] / n;
            return result;
        }
    }

    public static class DSP
    {
        public static class Window
        {
            public enum Type { Rectangular, Hanning }

            public static double[] Coefficients(Type windowName, uint points)
            {
                var w = new double[points];
                for (int i = 0; i < points; i++)
                    w[i] = windowName == Type.Hanning ? 0.5 - 0.5 * System.Math.Cos(2 * System.Math.PI * i / (points - 1)) : 1.0;
                return w;
            }
        }

        public static class Math
        {
            public static double[] Multiply(double[] a, double[] b)
            {
                var r = new double[a.Length];
                for (int i = 0; i < a.Length; i++) r[i] = a[i] * b[i];
                return r;
            }
        }

        public static class ConvertComplex
        {
            public static float[] ToMagnitude_F(Complex[] rawFFT)
            {
                var r = new float[rawFFT.Length];
                for (int i = 0; i < rawFFT.Length; i++) r[i] = (float)rawFFT[i].Magnitude;
                return r;
            }
        }
    }
}
