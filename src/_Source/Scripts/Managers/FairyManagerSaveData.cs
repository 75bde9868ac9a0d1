/*
 * Save data with a single DateTime field, OfferFairy, and no methods.
 */
using System;

public class FairyManagerSaveData
{
    public DateTime OfferFairy;
}
