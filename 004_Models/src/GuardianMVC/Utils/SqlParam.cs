namespace GuardianMVC.Utils
{
    /// <summary>A query's one parameter, @Id.</summary>
    public class SqlParam<T>
    {
        public SqlParam(T id)
        {
            Id = id;
        }

        public T Id { get; }
    }
}
