// Scene 2, the local game: to be built.
static class LocalScene
{
    public static void Build()
    {
    }
}
