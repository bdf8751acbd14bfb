// Persian override for the P6 EPPM pages: marks the page and sets its direction.
(function () {
    window.AlvirexP6EPPM = { lang: "fa" };
    if (document.documentElement) document.documentElement.setAttribute("dir", "rtl");
})();
