// Stand-in for the networked game-server client BsConnectionService (HTTP packets to the game server), which is not in
// the project: the game server is not rebuilt, so BsConnectionService is the project's own in-process dummy server
// BsConnectionDummyService, answering every IBsConnectionService call from BsConnectionDummyServiceDatabase.
public class BsConnectionService : BsConnectionDummyService
{
}
