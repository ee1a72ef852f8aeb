// Scene 3, the online game: to be built.
static class OnlineScene
{
    public static void Build()
    {
    }
}
