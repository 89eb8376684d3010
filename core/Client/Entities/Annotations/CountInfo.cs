/*
 * Extra data of a count markup: which symbol, circle or square, marks it.
 */
namespace LannoDor.Client.Entities.Annotations
{
    public class CountInfo
    {
        public CountType Type { get; set; }
    }
}
