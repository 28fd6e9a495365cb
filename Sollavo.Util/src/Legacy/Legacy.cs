// The Scheduling files import this namespace; nothing in it is called.
namespace Sollavo.Util.Legacy
{
}
