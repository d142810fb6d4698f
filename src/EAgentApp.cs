/*
 * Names the kinds of agent application, with implicit values 0 and 1.
 */
namespace Zaltevan.Evolution.EvolutionLibrary
{
    public enum EAgentApp
    {
        EAP_IAGENT,
        EAP_WEBAGENT
    }
}
