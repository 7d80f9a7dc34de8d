namespace DubServer { static class Program { static void Main(string[] args) { } } }
