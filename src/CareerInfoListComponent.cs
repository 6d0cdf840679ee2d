/*
 * Fills one career list row by passing the destination and the formatted passenger and income
 * totals to each Text's MultilanguageText.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class CareerInfoListComponent : MonoBehaviour
{
    [SerializeField]
    private Text destination, passengers, income;

    public void SetData(CareerStatistics cs)
    {
        destination.GetComponent<MultilanguageText>().SetLanguageParam(cs.destinationStation, cs.destinationCity);
        // The id-ID culture groups thousands with dots, so 1234567 prints as 1.234.567.
        passengers.GetComponent<MultilanguageText>().SetLanguageParam(cs.totalPassenger.ToString("n0", new CultureInfo("id-ID")));
        income.GetComponent<MultilanguageText>().SetLanguageParam(cs.totalIncome.ToString("n0", new CultureInfo("id-ID")));
    }
}
