/*
 * Renders one BlazorBootstrap doughnut chart and fills it from the component's parameters.
 * OnInitialized builds a single dataset from DataIn and Labels, plus the options, before the first
 * render. The chart reference is captured during rendering and is only set after that render, so
 * the data reaches the chart in OnAfterRenderAsync. Parameters are read only once, in
 * OnInitialized.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarreMex.Pages.Charts
{
    public class MyDoughnutChart : ComponentBase
    {
        DoughnutChart? doughnutChart;
        DoughnutChartOptions? doughnutChartOptions;
        ChartData? chartData;
        private string[] backgroundColors;
        private int dataLabelsCount = 0;
        private int datasetsCount = 1;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DoughnutChart>(0);
            // The captured reference stays null until the first render completes, which is why the
            // chart cannot be initialized in OnInitialized.
            builder.AddComponentReferenceCapture(1, value => { doughnutChart = (DoughnutChart)value; });
            builder.CloseComponent();
        }

        [Parameter]
        public string Title { get; set; } = string.Empty;

        [Parameter]
        public List<String> Labels { get; set; }

        [Parameter]
        public List<double?> DataIn { get; set; }

        [Parameter]
        public bool DisplayLegend { get; set; }

        protected override void OnInitialized()
        {
            this.backgroundColors = ColorUtility.CategoricalTwelveColors;

            //  Data:
            this.chartData = new ChartData();            
            this.chartData.Labels = Labels;
           

            var doughnutChartDataset = new DoughnutChartDataset();
            doughnutChartDataset.Data = this.DataIn;
            // Each data point gets one colour, so DataIn must be non-null here; its count, not the
            // label count, sets how many colours are produced.
            doughnutChartDataset.BackgroundColor = GetBackgroundColors(this.DataIn.Count);

            this.chartData.Datasets = new List<IChartDataset>();
            this.chartData.Datasets.Add(doughnutChartDataset);

            //  Options:
            this.doughnutChartOptions = new DoughnutChartOptions();
            this.doughnutChartOptions.Responsive = true;
            this.doughnutChartOptions.Plugins.Title.Text = this.Title;
            // The title plugin is shown only for a non-empty Title, so the default empty string
            // hides it.
            this.doughnutChartOptions.Plugins.Title.Display = !string.IsNullOrEmpty(this.Title);
            this.doughnutChartOptions.Plugins.Legend.Display = this.DisplayLegend;
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            // Restricted to the first render so the chart is initialized only once, with the data
            // built in OnInitialized.
            if (firstRender)
            {
                await this.doughnutChart.InitializeAsync(this.chartData, this.doughnutChartOptions);
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        #region Additional methods

        /// <summary>
        /// Returns a list with exactly numberOfColors entries, and an argument of zero gives an
        /// empty list.
        /// </summary>
        private List<string> GetBackgroundColors(int numberOfColors)
        {
            List<string> colors = new List<string>();

            for (int i = 0; i < numberOfColors; i++)
            {
                // Colours are taken in palette order and wrap with the modulo, so
                // with the twelve-colour palette slice 12 reuses the colour of slice 0 and any
                // number of slices gets a colour.
                colors.Add(this.backgroundColors[i % this.backgroundColors.Length]);
            }

            return colors;
        }

        #endregion
    }
}
