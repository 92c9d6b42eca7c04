namespace Ixtelin.Component.FPSServiceEx.Models
{
    /// <summary>
    /// The outcome of a network request: the value, and whether the network itself failed.
    /// </summary>
    public struct NetworkResult<T>
    {
        public NetworkResult(T result) : this(result, false)
        {
        }

        public NetworkResult(T result, bool isNetworkErr)
        {
            Result = result;
            IsNetworkErr = isNetworkErr;
        }

        public T Result { get; set; }

        public bool IsNetworkErr { get; }
    }
}
