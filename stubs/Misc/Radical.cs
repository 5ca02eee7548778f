// Stand-in for Radical (the serializer's helper library): array search.
public static class Radical
{
    public static int IndexOf(int[] array, int value) { return System.Array.IndexOf(array, value); }
}
