/*
 * Holds one terminal's record Id and TerminalID, both given at construction; EftPosFinalModel
 * keeps a list of these.
 */
namespace EftPosDataAccess.General
{
    public class EftPosTerminalModel
    {
        public string Id { get; set; }
        public string TerminalID { get; set; }
        public EftPosTerminalModel(string id, string terminalID)
        {
            Id = id;
            TerminalID = terminalID;
        }
    }

}
