using System.Runtime.CompilerServices;

// The tests reach the module's internal context and page controller.
[assembly: InternalsVisibleTo("DRANOZA.Parnian.Tests")]
