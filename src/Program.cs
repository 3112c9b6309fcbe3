/*
 * Starts the game only when lv.enc sits beside the running executable; otherwise it shows an error
 * and returns without creating the game.
 */
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace BrickPainter
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            //Initial file checks.
            string currentPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "lv.enc");
            if (!File.Exists(currentPath))
            {
                MessageBox.Show("Some of the game files are missing.  Please re-install the game.", "Missing game files", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
            else
            {
                // The using block disposes the game once Run returns at the end of the game loop.
                using (BrickPainter game = new BrickPainter())
                {
                    game.Run();
                }
            }
        }
    }
}
