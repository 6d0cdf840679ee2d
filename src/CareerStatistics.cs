/*
 * Plain data holder for one career record: destination station and city, plus whole-number
 * passenger and income totals, read by CareerInfoListComponent.SetData.
 */
using UnityEngine;

public class CareerStatistics
{
    public string destinationStation;
    public string destinationCity;
    public int totalPassenger;
    public int totalIncome;

    public CareerStatistics(string destinationStation, string destinationCity, int totalPassenger, int totalIncome)
    {
        this.destinationStation = destinationStation;
        this.destinationCity = destinationCity;
        this.totalPassenger = totalPassenger;
        this.totalIncome = totalIncome;
    }
}
