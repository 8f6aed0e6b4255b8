/*
 * Models for package pages: a start request with a package id and date, a paged package list, and
 * weekly and monthly editors that each hold one package with its details and a seller id.
 */
using System;
using System.Collections.Generic;
using Entity;
using ValbeDex.Models;

namespace ValbeDex.ViewModel
{
    public class PackageStartViewModel
    {
        public int PackageID { get; set; }
        public DateTime StartDate { get; set; }
    }

    public class PackagesViewModel
    {
        public List<Package> Packages { get; set; }
        public int PackagesCount { get; set; }
        public Pager Pager { get; set; }
    }

    public class WeeklyPackageViewModel
    {
        /// <summary>
        /// The weekly and monthly models start with an empty Package and empty lists, so a view can
        /// read them before anything is assigned.
        /// </summary>
        public Package Package { get; set; } = new Package();
        public List<PackageDetail> packageDetails { get; set; } = new List<PackageDetail>();
        public int SellerID { get; set; }
    }

    public class MonthlyPackageViewModel
    {
        public Package Package { get; set; } = new Package();
        /// <summary>
        /// The monthly model keeps details in four fixed week lists instead of one list.
        /// </summary>
        public List<PackageDetail> packageDetailWeek1 { get; set; } = new List<PackageDetail>();
        public List<PackageDetail> packageDetailWeek2 { get; set; } = new List<PackageDetail>();
        public List<PackageDetail> packageDetailWeek3 { get; set; } = new List<PackageDetail>();
        public List<PackageDetail> packageDetailWeek4 { get; set; } = new List<PackageDetail>();
        public int SellerID { get; set; }
    }
}
