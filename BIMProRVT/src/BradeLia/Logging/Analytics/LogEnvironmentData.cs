/*
 * Base for logged events that captures command context at construction. The action chain, last
 * command, subgroup and application version are read once as the initializers run, while assembly
 * details, token and machine info are read on each access. Errors is excluded from JSON and
 * exposed instead as ErrorDict, keyed by position, so [a, b] becomes {0: a, 1: b}.
 */
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Commands;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System;

namespace BradeLia.Logging.Analytics
{
    public class LogEnvironmentData
    {
        public string AssemblyName => Command?.GetType()?.Assembly?.GetName()?.Name;
        public string AssemblyVersion => Command?.GetType()?.Assembly?.GetName()?.Version?.ToString();
        public string SubGroup { get; set; } = CommandStack.LastCommand?.SubGroup;

        public string Action { get; set; } = CommandStack.ActionChain;
        public IMSuiteCommand Command { get; set; } = CommandStack.LastCommand;

        [JsonIgnore]
        public List<LogError> Errors { get; set; } = new List<LogError>();

        public string Version = LoginData.Instance(LoginApplication.Revit)?.ApplicationVersion;

        public BradeLiaToken Token => BradeLiaFabRestClient.Instance.Token;
        public MachineInfo MachineInfo => MachineInfo.Instance;

        public IReadOnlyDictionary<int, LogError> ErrorDict => Errors.Select((item, index) => (item, index)).ToDictionary(x => x.Item2, x => x.Item1);
    }
}
