using System;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Parameters for generating a schedule from a base schedule
    /// </summary>
    public class HoraireGenerateParam
    {       
        /// <summary>
        /// Set/Get HoraireBaseId
        /// </summary>
        public int HoraireBaseId { get; set; }
       
        /// <summary>
        /// Set/Get MfId
        /// </summary>
        public string MfId { get; set; }

        /// <summary>
        /// Set/Get PersonneId
        /// </summary>
        public string PersonneId { get; set; }

        /// <summary>
        /// Set/Get Date
        /// </summary>
        public DateTime Date { get; set; }
         
        /// <summary>
        /// Set/Get DateBase
        /// </summary>
        public DateTime DateBase { get; set; }
       
        /// <summary>
        /// Set/Get ViewModel
        /// </summary>
        public Object ViewModel { get; set; }
    }
}
