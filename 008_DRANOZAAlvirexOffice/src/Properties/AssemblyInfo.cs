using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DRANOZA.Parnian.Tests")]
