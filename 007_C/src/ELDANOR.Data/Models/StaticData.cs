namespace ELDANOR.Data.Models
{
    public static class StaticData
    {
        /// <summary>A single value answered as an object (JSON {"Value": ...}).</summary>
        public class WrapPrimitive<T>
        {
            public WrapPrimitive(T value)
            {
                Value = value;
            }

            public T Value { get; set; }
        }
    }
}
