namespace Stage.Api.FactoryPattern.ServiceCollection
{
    /// <summary>
    /// 单例: one shared instance for each T, made on first use.
    /// </summary>
    public static class Singleton<T> where T : class, new()
    {
        private static readonly T current = new T();

        public static T Current
        {
            get { return current; }
        }
    }
}
