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

        /// <summary>Three objects answered together (JSON {"Item1": ..., "Item2": ..., "Item3": ...}).</summary>
        public class WrapObject<T1, T2, T3>
        {
            public WrapObject(T1 item1, T2 item2, T3 item3)
            {
                Item1 = item1;
                Item2 = item2;
                Item3 = item3;
            }

            public T1 Item1 { get; set; }
            public T2 Item2 { get; set; }
            public T3 Item3 { get; set; }
        }
    }
}
