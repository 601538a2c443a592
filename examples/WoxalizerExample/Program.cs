/*
 * Builds a small library object graph in which one author object is the founder, the first shelf
 * item and the value of the loan to Charles. It saves the graph with WoxalizerUtil to the file
 * path given as the first argument and prints that file. It then loads the file back and prints
 * whether those three places still hold one shared object.
 */
using System;
using System.Collections;
using System.IO;
using Woxalizer;

namespace WoxalizerExample
{
    public class Author
    {
        public string Name;
        public int Born;
    }

    public class Library
    {
        public string Title;
        public Author Founder;
        public ArrayList Shelf = new ArrayList();
        public Hashtable Loans = new Hashtable();
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var author = new Author { Name = "Ada", Born = 1815 };
            var library = new Library { Title = "Notes", Founder = author };
            library.Shelf.Add(author);
            library.Shelf.Add("Sketch of the Analytical Engine");
            library.Loans.Add("Charles", author);

            using (var util = new WoxalizerUtil())
            {
                // args[0] must be supplied; with no arguments the indexer throws before anything
                // is written.
                util.Save(library, args[0]);
                Console.WriteLine(File.ReadAllText(args[0]));

                var loaded = (Library) util.Load(args[0]);
                var founder = loaded.Founder;
                Console.WriteLine("Title: " + loaded.Title);
                Console.WriteLine("Founder: " + founder.Name + ", born " + founder.Born);
                Console.WriteLine("Shelf: " + loaded.Shelf.Count + " items, first is the founder: " + ReferenceEquals(loaded.Shelf[0], founder));
                Console.WriteLine("Loan to Charles is the founder: " + ReferenceEquals(loaded.Loans["Charles"], founder));
            }
        }
    }
}
