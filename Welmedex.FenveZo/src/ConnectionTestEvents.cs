/*
 * Delegate types for the start, end and failure events that ConnectionTestHelper raises, each
 * carrying a message.
 */
namespace Welmedex.FenveZo
{
    public delegate void ConnectionTestEndEventHandler(object sender, ConnectionTestEndEventArgs e);
    public delegate void ConnectionTestStartEventHandler(object sender, ConnectionTestStartEventArgs e);
    public delegate void ConnectionTestFailEventHandler(object sender, ConnectionTestFailEventArgs e);
}
