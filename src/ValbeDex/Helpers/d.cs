namespace ValbeDex.Helpers
{
    /// <summary>Wraps a JSON answer as { "value": ... }.</summary>
    public class d<T>
    {
        public d(T value)
        {
            this.value = value;
        }

        public T value { get; set; }
    }
}

namespace ValbeDex.Helpers.ModelBinders
{
}
