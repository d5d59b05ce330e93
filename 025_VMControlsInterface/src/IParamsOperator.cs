namespace VMControls.Interface
{
    /// <summary>A module that fetches its parameters before the parameter page reads them.</summary>
    public interface IParamsOperator
    {
        void GetParamsForConfig();
    }
}
