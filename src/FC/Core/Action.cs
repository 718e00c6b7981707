namespace FC
{
    /// <summary>
    /// Callback delegates of the framework. Event handlers, request callbacks and list item
    /// callbacks are written with these.
    /// </summary>
    public delegate void Action();
    public delegate void Action<in T1>(T1 arg1);
    public delegate void Action<in T1, in T2>(T1 arg1, T2 arg2);
    public delegate void Action<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// A callback that produces a value, such as the formatter of a node link.
    /// </summary>
    public delegate TResult Function<out TResult>();
}
