namespace lornevia.c4 {
    using System;
    
    
    /// <summary>The C# entry point: hands the arguments to J#'s lower-case entry, Main.main.</summary>
    public static class Start {
        
        [STAThread]
        public static void Main(String[] args) {
            lornevia.c4.Main.main(args);
        }
    }
}
