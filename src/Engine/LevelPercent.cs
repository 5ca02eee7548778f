namespace Engine
{
    public class LevelPercent
    {
        public Level Level;
        // Progress from Level towards the next one, 0 to 1.
        public float Percent;
    }
}
