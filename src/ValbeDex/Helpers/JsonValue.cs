namespace ValbeDex.Helpers
{
    /// <summary>Wraps a JSON answer as { "value": ... }.</summary>
    public class JsonValue<T>
    {
        public JsonValue(T value)
        {
            this.value = value;
        }

        public T value { get; set; }
    }
}
