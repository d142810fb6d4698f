/*
 * Holds the agent application settings for the current work in the MySession store and exposes
 * them through static read-only properties. Init builds an AgentAppModel from the given values and
 * replaces whatever model MySession held, and the static AgentApp getters then read from that
 * model. Before any Init, the type reads as EAP_IAGENT and every string reads as empty.
 */
using System;
using System.Web;

namespace Zaltevan.Evolution.EvolutionLibrary
{
    /// <summary>
    /// Fields are set only in the constructor and exposed only through getters, so a model does not
    /// change after creation and new settings require a new model.
    /// </summary>
    internal class AgentAppModel
    {
        #region Fields
        private EAgentApp _agentAppType;
        private String _webAgentAuthToken;
        private String _webAgentServiceUrl;
        private String _webagentAPIPrivate;
        private String _webagentAPIPublic;
        private String _webChatPrivateUrl;
        #endregion

        #region Propiedades
        internal EAgentApp AgentAppType
        {
            get { return _agentAppType; }
        }
        internal string WebAgentAuthToken
        {
            get { return _webAgentAuthToken; }
        }
        internal string WebAgentServiceUrl
        {
            get { return _webAgentServiceUrl; }
        }
        internal string WebagentAPIPrivate
        {
            get { return _webagentAPIPrivate; }
        }
        internal string WebagentAPIPublic
        {
            get { return _webagentAPIPublic; }
        }
        internal string WebChatPrivateUrl
        {
            get { return _webChatPrivateUrl; }
        }
        #endregion

        /// <summary>
        /// Every argument is optional: omitted strings stay null and the type defaults to
        /// EAP_IAGENT.
        /// </summary>
        internal AgentAppModel(int AgentAppType = (int)Zaltevan.Evolution.EvolutionLibrary.EAgentApp.EAP_IAGENT,
                                String WebAgentServiceUrl = null,
                                String WebAgentAuthToken = null,
                                String webagentAPIPrivate = null,
                                String webagentAPIPublic = null,
                                String WebChatPrivateUrl = null)
        {
            // The int is cast without any range check, so a value with no matching EAgentApp
            // member is stored as it is.
            _agentAppType = (EAgentApp) AgentAppType;
            _webAgentServiceUrl = WebAgentServiceUrl;
            _webAgentAuthToken = WebAgentAuthToken;
            _webagentAPIPrivate = webagentAPIPrivate;
            _webagentAPIPublic = webagentAPIPublic;
            _webChatPrivateUrl = WebChatPrivateUrl;
        }
    }

    public static class AgentApp
    {
        #region Propiedades
        public static EAgentApp AgentAppType
        {
            get { return MySession.AgentApp == null ? EAgentApp.EAP_IAGENT : MySession.AgentApp.AgentAppType; }
        }
        public static string WebAgentAuthToken
        {
            // The empty string only covers a missing model. A model created with a null value
            // returns null here, and the same holds for the other string properties, so callers
            // that need a string must still handle null.
            get { return MySession.AgentApp == null ? "" : MySession.AgentApp.WebAgentAuthToken; }
        }
        public static string WebAgentServiceUrl
        {
            get { return MySession.AgentApp == null ? "" : MySession.AgentApp.WebAgentServiceUrl; }
        }
        public static string WebagentAPIPrivate
        {
            get { return MySession.AgentApp == null ? "" : MySession.AgentApp.WebagentAPIPrivate; }
        }
        public static string WebagentAPIPublic
        {
            get { return MySession.AgentApp == null ? "" : MySession.AgentApp.WebagentAPIPublic; }
        }
        public static string WebChatPrivateUrl
        {
            get { return MySession.AgentApp == null ? "" : MySession.AgentApp.WebChatPrivateUrl; }
        }
        #endregion

        /// <summary>
        /// Each call replaces the whole model, so any value not passed reverts to its default
        /// instead of keeping the previous one.
        /// </summary>
        internal static void Init(int AgentAppType = (int)Zaltevan.Evolution.EvolutionLibrary.EAgentApp.EAP_IAGENT,
                                String WebAgentServiceUrl = null,
                                String WebAgentAuthToken = null,
                                String webagentAPIPrivate = null,
                                String webagentAPIPublic = null,
                                String WebChatPrivateUrl = null)
        {
            MySession.AgentApp = new AgentAppModel(AgentAppType, WebAgentServiceUrl, WebAgentAuthToken, webagentAPIPrivate, webagentAPIPublic, WebChatPrivateUrl);
        }
    }
}
