using System.Runtime.CompilerServices;

// The tests reach the module's handlers and contexts, which are internal.
[assembly: InternalsVisibleTo("DRANOZA.Parnian.Tests")]
