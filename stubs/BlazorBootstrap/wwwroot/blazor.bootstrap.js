// Stand-in for the Blazor.Bootstrap library's script: draws a doughnut chart with chart.js.
window.blazorBootstrap = {
    doughnutChart: {
        initialize: (id, data, options) => {
            new Chart(document.getElementById(id), { type: 'doughnut', data: data, options: options });
        }
    }
};
