/*
 * Constructing it loads one fixed exk file into a new ValueCollection and keeps nothing.
 */
using System.ServiceProcess;
using DaldaVex;
using DaldaVex.Maths;
using DaldaVex.Parallel;
namespace DaldaVex.Test
{
    public class EXkDirect
    {
        public EXkDirect()
        {
            ValueCollection c = new ValueCollection();
            c.LoadFromExkFile("I:\\SuperSpace\\wwwroot\\数一\\Kmath\\Math10.exk");
        }
    }
}
