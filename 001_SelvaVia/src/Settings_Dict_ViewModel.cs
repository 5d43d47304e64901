/*
 * Settings view model whose dictionary list is created empty at construction; Update has an empty
 * body.
 */
using System.Collections.Generic;

namespace SelvaVia
{
    public class Settings_Dict_ViewModel : ViewModel
    {
        public List<ThesaurusCategory> DictList { get; set; }



        public Settings_Dict_ViewModel()
        {
            init();


        }

        public void Update()
        {
        }

        private void init()
        {
            DictList = new List<ThesaurusCategory>();
        }
    }

}
