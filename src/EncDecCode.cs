using System;

public static class EncDecCode {
    //---------------------------------------------------------------------.
    // a stage file's Base64 text to its bytes
    public static byte[] ByteDecode(string text, int length) {
        return Convert.FromBase64String(text.Substring(0, length));
    }

    //---------------------------------------------------------------------.
    // seeded generator: the same run for the same seed
    public class myRand {
        private uint mSeed;

        public void set_seed(int seed) {
            mSeed = (uint)seed;
        }

        // in [min, max)
        public int get_rand(int min, int max) {
            mSeed = mSeed * 1103515245 + 12345;
            return min + (int)((mSeed >> 16) % (uint)(max - min));
        }
    }
};
