/*
 * A digit maps to the digit plus 10 (Num7 is 17), and a letter maps to 20 plus its alphabet
 * position from zero (K, position 10, is 30). Digits thus take 10–19 and letters 20–45.
 */
namespace UI
{
    public enum VisionDetectionMarkerID
    {
        Num0 = 10,
        Num1 = 11,
        Num2 = 12,
        Num3 = 13,
        Num4 = 14,
        Num5 = 15,
        Num6 = 16,
        Num7 = 17,
        Num8 = 18,
        Num9 = 19,
        A = 20,
        B = 21,
        C = 22,
        D = 23,
        E = 24,
        F = 25,
        G = 26,
        H = 27,
        I = 28,
        J = 29,
        K = 30,
        L = 31,
        M = 32,
        N = 33,
        O = 34,
        P = 35,
        Q = 36,
        R = 37,
        S = 38,
        T = 39,
        U = 40,
        V = 41,
        W = 42,
        X = 43,
        Y = 44,
        Z = 45
    }
}
