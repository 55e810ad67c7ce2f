// Fills the memory slider's line up to the chosen step.
document.addEventListener("input", function (e) {
    if (e.target.id !== "input") return;
    var line = e.target.parentElement.querySelector(".active-line");
    if (line) line.style.width = (e.target.value / e.target.max * 100) + "%";
});
