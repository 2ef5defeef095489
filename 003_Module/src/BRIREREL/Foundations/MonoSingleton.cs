namespace BRIREREL.Foundations
{
    /// <summary>
    /// The component singleton under the name these callers use; it is Base.TOOL's U3DSingleton.
    /// </summary>
    public abstract class MonoSingleton<T> : global::Base.TOOL.U3DSingleton<T> where T : MonoSingleton<T>
    {
    }
}
