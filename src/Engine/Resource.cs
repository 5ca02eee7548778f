/*
 * A named count, also passed as a delta to User.UpdateResource.
 */
namespace Engine
{
    public class Resource
    {
        public string Name { get; set; }
        public double Count { get; set; }
    }
}
