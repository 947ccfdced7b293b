/*
 * Backs the configuration editor: it loads a working copy of the plugin config plus the lists the
 * editor offers, and lets the view toggle IsEnabled. On Save it copies the edited fields and
 * selections into PluginContext.Config, writes that as indented JSON to the path from
 * ConfigPathHelper and closes. The Sno and agent type selections live in their own properties, and
 * those are the values saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.App.UI.Base;
using Serilog;
using AtolRestClient.Common.Enums;
using AtolRestClient.Common.Extensions;
using Plugin.App.Helpers;
using Plugin.App.Models;

namespace Plugin.App.UI.Models
{
    internal class AtolConfigEditorModel : BaseModel
    {
        public List<PaymentListItem> PaymentTypes { get; set; }
        
        public List<SnoModel> ListSnoModels { get; set; }
        
        public List<AgentTypeModel> ListAgentTypeModels { get; set; }
        
        public Sno SnoSelectedValue { get; set; }

        public AgentTypeWrapper AgentTypeSelectedValue { get; set; }
        
        public IConfig Config { get; set; }
        
        public AtolConfigEditorModel()
        {
            try
            {
                // Edits go to the object CloneObject returns; PluginContext.Config itself changes
                // only in Save.
                Config = PluginContext.Config.CloneObject<Config>();
                SnoSelectedValue = Config.Sno;
                ListSnoModels = ListSnoModelCreator.GetList();
                ListAgentTypeModels = ListAgentTypeModelCreator.GetList();
                // First throws if no list entry matches Config.AgentType; the catch logs it, and
                // PaymentTypes, assigned after, stays null.
                AgentTypeSelectedValue = ListAgentTypeModels
                    .First(type => type.AgentTypeWrapper.AgentType == Config.AgentType)
                    .AgentTypeWrapper;
                
                PaymentTypes = PaymentListCreator.GetList(Config);
            }
            catch (Exception e)
            {
                PluginContext.Logger.Error(e, e.Message);
            }
        }

        internal void Enable()
        {
            Config.IsEnabled = true;
           
            // Raises the view model's change notification after the flag changes.
            ViewModel.OnPropertyChanged(String.Empty);
        }
        
        internal void Disable()
        {
            Config.IsEnabled = false;
            
            ViewModel.OnPropertyChanged(String.Empty);
        }

        internal void Save()
        {
            try
            {
                var path = ConfigPathHelper.GetPath();
                
                // Only ticked items are kept, as their ItemValue strings; three items with the
                // first and third selected give a two-element list.
                PluginContext.Config.ActivePaymentTypes = PaymentTypes
                    .Where(p => p.IsSelected)
                    .Select(p => p.ItemValue)
                    .ToList();
                
                PluginContext.Config.Address = Config.Address;
                
                PluginContext.Config.CompanyName = Config.CompanyName; 
                
                PluginContext.Config.Email = Config.Email;
                
                PluginContext.Config.GroupCode = Config.GroupCode;
                
                PluginContext.Config.Inn = Config.Inn;

                PluginContext.Config.IsEnabled = Config.IsEnabled;
                
                PluginContext.Config.Login = Config.Login;
                
                PluginContext.Config.Pwd = Config.Pwd;

                // Sno and AgentType come from the selection properties bound to the lists, not
                // from the working copy.
                PluginContext.Config.Sno = SnoSelectedValue;

                PluginContext.Config.AgentType = AgentTypeSelectedValue.AgentType;

                PluginContext.Config.ProviderPhone = Config.ProviderPhone;
                
                // The whole live config is serialized, so fields not copied above are written as
                // they already were.
                File.WriteAllText(path, PluginContext.Config.ToJson(Newtonsoft.Json.Formatting.Indented));

                SendMessage("Конфигурация сохранена", "");
                Close();
            }
            catch (Exception e)
            {
                SendMessage("Ошибка при попытке сохранить конфигурацию", "Ошибка");
                
                // Logs the inner exception's message when there is one, otherwise the exception's
                // own message.
                PluginContext.Logger.Error((e.InnerException ?? e).Message);
            }
        }
    }
}
