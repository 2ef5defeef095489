/*
 * Declares Data as an empty class deriving from BaseData, parameterised by itself.
 */
namespace LOGIC
{
    public class Data : Base.TOOL.BaseData<Data>
    {
    }
}
