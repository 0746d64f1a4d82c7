/*
 * Data object for one advice: an id, a subject, a description, a link, a group id and an integer
 * Range, all settable. It is read from FindAdvice replies and sent inside submit requests.
 */
using System;
using System.ServiceModel;
using RestSharp;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Entities
{
    public class Advice
    {
        public int Id { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Description and Link are backed by explicit fields that start as null and store the
        /// assigned value as given.
        /// </summary>
        private string description = null;
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
            }
        }

        private string link = null;
        public string Link 
        {
            get
            {
                return link;
            }

            set
            {
                link = value;
            }
        }

        public int GroupId { get; set; }

        public int Range { get; set; }
    }
}
