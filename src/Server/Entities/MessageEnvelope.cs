/*
 * Entity with a single string Content property, which is also its key.
 */
using Microsoft.LightSwitch;
using Microsoft.LightSwitch.Framework.Server;
using System.ComponentModel.DataAnnotations;

namespace DevExpress.XtraReports.LightSwitch.Server.Entities
{
    public class MessageEnvelope
    {
        [Key()]
        public string Content { get; set; }
    }
}
