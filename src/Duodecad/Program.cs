namespace Duodecad
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game when Run returns releases its graphics resources.
            using (var game = new Game1())
                game.Run();
        }
    }
}
