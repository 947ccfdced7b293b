/*
 * Builds the tax-system choices for the settings editor, pairing each of the five Sno values with
 * its Russian display name. The values appear in enum order, and each call returns a new list.
 */
using System.Collections.Generic;
using AtolRestClient.Common.Enums;

namespace Plugin.App.UI.Models
{
    public static class ListSnoModelCreator
    {
        public static List<SnoModel> GetList()
        {
            return new List<SnoModel>
            {
                new SnoModel { Sno = Sno.Osn, SnoVisibleName = "Общая СН" },
                new SnoModel { Sno = Sno.UsnIncome, SnoVisibleName = "Упрощенная СН (доходы)" },
                new SnoModel { Sno = Sno.UsnIncomeOutcome, SnoVisibleName = "Упрощенная СН (доходы минус расходы)" },
                new SnoModel { Sno = Sno.Esn, SnoVisibleName = "Единый сельскохозяйственный налог" },
                new SnoModel { Sno = Sno.Patent, SnoVisibleName = "Патентная СН" },
            };
        }
    }
}
