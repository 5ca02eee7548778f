namespace Engine
{
    public class HighRollerConfig
    {
        /// <summary>
        /// Name of the machine that is a high roller machine.
        /// </summary>
        public string Id { get; set; }
    }
}
