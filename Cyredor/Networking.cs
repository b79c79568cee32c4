/*
 * Declares Networking and ServerValidation, each holding only a public parameterless constructor.
 */
using Cyredor.SecurityChecks;
using Cyredor;

namespace Cyredor
{
    public class Networking
    {
        public Networking() { }
    }
}

namespace Cyredor.SecurityChecks
{
    public class ServerValidation
    {
        public ServerValidation() { }
    }
}
